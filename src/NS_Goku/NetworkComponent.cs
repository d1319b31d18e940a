/*
 * Exposes the NetworkBehaviour authority, server, client and local-player flags through public
 * methods, so other code can query a character's network role.
 */
using EntityStates;
using R2API.Utils;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using RoR2.Skills;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;
using On.RoR2.Networking;
namespace NS_Goku {
    public class NetworkComponent : NetworkBehaviour {
        public bool IsAuthority() {
            return hasAuthority;
        }
        public bool IsServer() {
            return isServer;
        }
        public bool IsClient() {
            return isClient;
        }
        public bool IsLocalPlayer() {
            return isLocalPlayer;
        }
    }
}
