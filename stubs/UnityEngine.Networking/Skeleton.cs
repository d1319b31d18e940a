// Stand-in for Unity's UNet (UnityEngine.Networking): types the mod uses.
namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour { }
    public sealed class NetworkIdentity : MonoBehaviour { }
    public class NetworkReader { }
    public class NetworkWriter { }
    public abstract class MessageBase { public virtual void Deserialize(NetworkReader reader) { } public virtual void Serialize(NetworkWriter writer) { } }
    public class NetworkConnection { }
    public class NetworkManager : MonoBehaviour { }
    [System.AttributeUsage(System.AttributeTargets.Method)] public sealed class ServerAttribute : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Method)] public sealed class ClientAttribute : System.Attribute { }
}
