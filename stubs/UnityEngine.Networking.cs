// Stand-in for the engine's networking library (UnityEngine.Networking): the host sets which sides are active;
// NetworkWriter and NetworkReader write and read real bytes.
using System.IO;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>
        /// A settable field here; in UNet, NetworkServer.active and NetworkClient.active are
        /// read-only properties that the library itself sets.
        /// </summary>
        public static bool active;
    }

    public static class NetworkClient
    {
        public static bool active;
    }

    public struct NetworkInstanceId
    {
        public uint Value;

        public NetworkInstanceId(uint value)
        {
            Value = value;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkInstanceId netId;
        public bool isLocalPlayer;
        public NetworkConnection connectionToClient;

        public virtual void OnStartAuthority()
        {
        }
    }

    public class NetworkIdentity : Component
    {
        public bool hasAuthority;
    }

    public class NetworkConnection
    {
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
        }

        public virtual void Deserialize(NetworkReader reader)
        {
        }
    }

    public class NetworkWriter
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        public NetworkWriter()
        {
            writer = new BinaryWriter(stream);
        }

        public void Write(int value)
        {
            writer.Write(value);
        }

        public void Write(uint value)
        {
            writer.Write(value);
        }

        public byte[] ToArray()
        {
            return stream.ToArray();
        }
    }

    public class NetworkReader
    {
        private readonly BinaryReader reader;

        public NetworkReader(byte[] buffer)
        {
            reader = new BinaryReader(new MemoryStream(buffer));
        }

        public int ReadInt32()
        {
            return reader.ReadInt32();
        }

        public uint ReadUInt32()
        {
            return reader.ReadUInt32();
        }
    }
}
