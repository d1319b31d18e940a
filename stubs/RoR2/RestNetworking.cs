// Stand-in for Risk of Rain 2's networking and application layer (RoR2 assembly): network users, the game network
// manager, the console and RoR2Application.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class NetworkUser : NetworkBehaviour
    {
        private static readonly List<NetworkUser> s_instancesList = new List<NetworkUser>();

        public static readonly ReadOnlyCollection<NetworkUser> readOnlyInstancesList = new ReadOnlyCollection<NetworkUser>(s_instancesList);

        private void OnEnable()
        {
            s_instancesList.Add(this);
        }

        private void OnDisable()
        {
            s_instancesList.Remove(this);
        }
    }

    public class Xoroshiro128Plus
    {
        public Xoroshiro128Plus(ulong seed) { }
    }

    public static class RoR2Application
    {
        public static readonly Xoroshiro128Plus rng = new Xoroshiro128Plus(0);

        // Single player while no second player has joined.
        public static bool isInSinglePlayer => NetworkUser.readOnlyInstancesList.Count <= 1;
    }

    public class Console
    {
        public static readonly Console instance = new Console();

        public void SubmitCmd(NetworkUser sender, string cmd, bool recordSubmit = false)
        {
            Debug.Log("> " + cmd);
        }
    }
}

namespace RoR2.Networking
{
    public class GameNetworkManager : NetworkManager
    {
        // A client finished connecting: as the game does, it adds its player, so the server spawns that player's NetworkUser
        // (the first one is this process's local player).
        public void OnClientConnect(NetworkConnection conn)
        {
            On.RoR2.Networking.GameNetworkManager.Call_OnClientConnect(static (self, c) => self.OnClientConnectBody(c), this, conn);
        }

        private void OnClientConnectBody(NetworkConnection conn)
        {
            bool local = NetworkUser.readOnlyInstancesList.Count == 0;
            GameObject userObject = new GameObject("NetworkUser");
            NetworkIdentity identity = userObject.AddComponent<NetworkIdentity>();
            identity.isLocalPlayer = local;
            identity.hasAuthority = local;
            userObject.AddComponent<NetworkUser>();
        }
    }
}
