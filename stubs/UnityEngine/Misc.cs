// Stand-in for the Unity engine modules (physics, rendering, animation, IMGUI, asset bundles).
namespace UnityEngine
{
    public class Collider : Component { }
    public class SphereCollider : Collider { }
    public class CapsuleCollider : Collider { }
    public class BoxCollider : Collider { }
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class Material : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }
    public class Animator : Behaviour { }
    public class AssetBundle : Object { }
    public class GUIStyle { }
    public sealed class ParticleSystem : Component { }
}
