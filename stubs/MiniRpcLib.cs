// Stand-in for the MiniRpcLib networking library. On this single host, an action's Invoke writes its value to bytes
// (a MessageBase by its own Serialize), reads a copy back (by its own Deserialize) and hands the copy to the action
// registered for it, with the local player as the sender.
using System.Linq;
using System.Runtime.Serialization;
using MiniRpcLib.Action;
using RoR2;
using UnityEngine.Networking;

namespace MiniRpcLib
{
    public enum Target
    {
        Server
    }

    public static class MiniRpc
    {
        public static MiniRpcInstance CreateInstance(string modGuid)
        {
            return new MiniRpcInstance();
        }
    }

    public class MiniRpcInstance
    {
        public IRpcAction<T> RegisterAction<T>(Target target, System.Action<NetworkUser, T> action, object commandId = null)
        {
            return new RpcAction<T>(action);
        }
    }
}

namespace MiniRpcLib.Action
{
    public interface IRpcAction<T>
    {
        void Invoke(T argument, NetworkUser target = null);
    }

    internal class RpcAction<T> : IRpcAction<T>
    {
        private readonly System.Action<NetworkUser, T> action;

        internal RpcAction(System.Action<NetworkUser, T> action)
        {
            this.action = action;
        }

        public void Invoke(T argument, NetworkUser target = null)
        {
            NetworkWriter writer = new NetworkWriter();
            MessageBase message = argument as MessageBase;
            if (message != null)
            {
                message.Serialize(writer);
            }
            else if (argument is int)
            {
                writer.Write((int)(object)argument);
            }
            else
            {
                writer.Write((uint)(object)argument);
            }

            NetworkReader reader = new NetworkReader(writer.ToArray());
            object received;
            if (message != null)
            {
                MessageBase copy = (MessageBase)FormatterServices.GetUninitializedObject(typeof(T));
                copy.Deserialize(reader);
                received = copy;
            }
            else if (argument is int)
            {
                received = reader.ReadInt32();
            }
            else
            {
                received = reader.ReadUInt32();
            }
            action(NetworkUser.readOnlyInstancesList.FirstOrDefault(user => user.isLocalPlayer), (T)received);
        }
    }
}
