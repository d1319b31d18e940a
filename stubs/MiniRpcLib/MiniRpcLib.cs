// Stand-in for MiniRpcLib (dev.wildbook.libminirpc): actions registered per side; invoking one serialises the message with
// its own Serialize, then hands a fresh copy made by Deserialize to the target side's handler, in this one process
// (which is both the server and the local client).
using System;
using System.Linq;
using System.Runtime.Serialization;
using MiniRpcLib.Action;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MiniRpcLib
{
    public enum Target { Server, Client }

    public static class MiniRpc
    {
        public static MiniRpcInstance CreateInstance(string guid)
        {
            return new MiniRpcInstance();
        }
    }

    public class MiniRpcInstance
    {
        public IRpcAction<TRequest> RegisterAction<TRequest>(Target target, Action<NetworkUser, TRequest> action)
        {
            return new RpcAction<TRequest>(target, action);
        }
    }

    internal class RpcAction<TRequest> : IRpcAction<TRequest>
    {
        private readonly Target m_target;
        private readonly Action<NetworkUser, TRequest> m_action;

        public RpcAction(Target target, Action<NetworkUser, TRequest> action)
        {
            m_target = target;
            m_action = action;
        }

        // To the server: its handler gets the sending (local) user. To clients: the target user's handler, or every user's.
        public void Invoke(TRequest argument, NetworkUser target = null)
        {
            if (m_target == Target.Server)
            {
                NetworkUser sender = NetworkUser.readOnlyInstancesList.FirstOrDefault(user => user.isLocalPlayer);
                m_action(sender, Transfer(argument, "the server from player " + PlayerNumber(sender)));
                return;
            }
            foreach (NetworkUser user in target != null ? new[] { target } : NetworkUser.readOnlyInstancesList.ToArray())
            {
                m_action(user, Transfer(argument, "the client of player " + PlayerNumber(user)));
            }
        }

        private static int PlayerNumber(NetworkUser user) => NetworkUser.readOnlyInstancesList.IndexOf(user) + 1;

        // With more than one player, the network layer's debug output records each delivery in the game log.
        private static TRequest Transfer(TRequest argument, string destination)
        {
            NetworkWriter writer = new NetworkWriter();
            ((MessageBase)(object)argument).Serialize(writer);
            byte[] bytes = writer.ToArray();
            if (NetworkUser.readOnlyInstancesList.Count > 1)
            {
                Debug.Log("MiniRpc: " + argument.GetType().Name + " (" + bytes.Length + " bytes) to " + destination);
            }
            MessageBase copy = (MessageBase)FormatterServices.GetUninitializedObject(argument.GetType());
            copy.Deserialize(new NetworkReader(bytes));
            return (TRequest)(object)copy;
        }
    }
}

namespace MiniRpcLib.Action
{
    public interface IRpcAction<TRequest>
    {
        void Invoke(TRequest argument, NetworkUser target = null);
    }
}
