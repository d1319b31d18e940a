// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): this process is the host (server and local client);
// every NetworkIdentity gets a net id, and NetworkReader/NetworkWriter serialise to real bytes (GameObjects by net id).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value) { Value = value; }
        public uint Value { get; }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.Value == b.Value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.Value != b.Value;
        public override bool Equals(object obj) => obj is NetworkInstanceId other && other.Value == Value;
        public override int GetHashCode() => (int)Value;
        public override string ToString() => Value.ToString();
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        private static uint s_nextId = 1;
        internal static readonly Dictionary<uint, NetworkIdentity> s_spawned = new Dictionary<uint, NetworkIdentity>();

        private uint m_netId;
        /// <summary>
        /// Authority starts granted here, while UNet leaves hasAuthority false until the server or
        /// an owning client holds authority.
        /// </summary>
        public bool hasAuthority = true;
        public bool isLocalPlayer;

        public NetworkInstanceId netId => new NetworkInstanceId(m_netId);
        public bool isServer => NetworkServer.active;
        public bool isClient => NetworkClient.active;

        /// <summary>
        /// Every identity takes the next id, counting from 1, as soon as it awakes, and stays
        /// findable until destroyed; in UNet a net id is given only when the object is spawned over
        /// the network, and is 0 before that.
        /// </summary>
        private void Awake()
        {
            m_netId = s_nextId++;
            s_spawned[m_netId] = this;
        }

        private void OnDestroy()
        {
            s_spawned.Remove(m_netId);
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        private NetworkIdentity identity => GetComponent<NetworkIdentity>();
        public bool hasAuthority => identity != null && identity.hasAuthority;
        public bool isServer => NetworkServer.active;
        public bool isClient => NetworkClient.active;
        public bool isLocalPlayer => identity != null && identity.isLocalPlayer;
        public NetworkInstanceId netId => identity != null ? identity.netId : new NetworkInstanceId(0);
    }

    public static class NetworkServer
    {
        public static bool active { get; set; }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return NetworkIdentity.s_spawned.TryGetValue(netId.Value, out NetworkIdentity identity) && identity != null ? identity.gameObject : null;
        }
    }

    public static class NetworkClient
    {
        public static bool active { get; set; }
    }

    public class NetworkWriter
    {
        private readonly MemoryStream m_stream = new MemoryStream();
        private readonly BinaryWriter m_writer;

        public NetworkWriter() { m_writer = new BinaryWriter(m_stream, Encoding.UTF8); }

        public byte[] ToArray() { m_writer.Flush(); return m_stream.ToArray(); }
        public void Write(bool value) => m_writer.Write(value);
        public void Write(byte value) => m_writer.Write(value);
        public void Write(int value) => m_writer.Write(value);
        public void Write(uint value) => m_writer.Write(value);
        public void Write(float value) => m_writer.Write(value);
        /// <summary>
        /// A presence flag goes ahead of the string, so null reads back as null; UNet writes null
        /// as an empty string, which reads back empty.
        /// </summary>
        public void Write(string value) { m_writer.Write(value != null); if (value != null) { m_writer.Write(value); } }
        public void Write(Vector3 value) { m_writer.Write(value.x); m_writer.Write(value.y); m_writer.Write(value.z); }
        public void Write(Quaternion value) { m_writer.Write(value.x); m_writer.Write(value.y); m_writer.Write(value.z); m_writer.Write(value.w); }
        public void Write(NetworkInstanceId value) => m_writer.Write(value.Value);

        public void Write(GameObject value)
        {
            NetworkIdentity identity = value != null ? value.GetComponent<NetworkIdentity>() : null;
            Write(identity != null ? identity.netId : new NetworkInstanceId(0));
        }
    }

    public class NetworkReader
    {
        private readonly BinaryReader m_reader;

        public NetworkReader(byte[] buffer) { m_reader = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8); }

        public bool ReadBoolean() => m_reader.ReadBoolean();
        public byte ReadByte() => m_reader.ReadByte();
        public int ReadInt32() => m_reader.ReadInt32();
        public uint ReadUInt32() => m_reader.ReadUInt32();
        public float ReadSingle() => m_reader.ReadSingle();
        public string ReadString() => m_reader.ReadBoolean() ? m_reader.ReadString() : null;
        public Vector3 ReadVector3() => new Vector3(m_reader.ReadSingle(), m_reader.ReadSingle(), m_reader.ReadSingle());
        public Quaternion ReadQuaternion() => new Quaternion(m_reader.ReadSingle(), m_reader.ReadSingle(), m_reader.ReadSingle(), m_reader.ReadSingle());
        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(m_reader.ReadUInt32());
        public GameObject ReadGameObject() => NetworkServer.FindLocalObject(ReadNetworkId());
    }

    public abstract class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader) { }
        public virtual void Serialize(NetworkWriter writer) { }
    }

    public class NetworkConnection { }
    public class NetworkManager : MonoBehaviour { }
    [System.AttributeUsage(System.AttributeTargets.Method)] public sealed class ServerAttribute : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Method)] public sealed class ClientAttribute : System.Attribute { }
}
