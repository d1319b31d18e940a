// Stand-in for the Unity engine core (UnityEngine.CoreModule): object model, frame loop, math, input, time.
namespace UnityEngine
{
    public class Object { }
    public class Component : Object { }
    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public sealed class GameObject : Object { }
    public class Transform : Component { }
    public class ScriptableObject : Object { }
    public struct Vector2 { }
    public struct Vector3 { }
    public struct Vector4 { }
    public struct Quaternion { }
    public struct Color { }
    public struct Rect { }
    public enum KeyCode { None }
    public static class Random { }
    public sealed class HideInInspector : System.Attribute { }
}
namespace UnityEngine.SceneManagement { public static class SceneManager { } public struct Scene { } }
namespace UnityEngine.UI { }
