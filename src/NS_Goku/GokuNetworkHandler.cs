/*
 * Relays Spirit Bomb explosion effects and the latest Spirit Bomb scale between server and
 * clients. Callers use the two public methods. On the server these broadcast straight to clients;
 * on a client they send a command to the server, which applies the change and rebroadcasts.
 * Effects travel by asset name and are reloaded from the local bundle at each receiver.
 */
using EntityStates;
using NS_KingModUtilities;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{
    public class GokuNetworkHandler : NetworkComponent
    {
        #region RPCs
        [Command]
        void CmdSpawnSpiritBombExplosionFX(string fxName, Vector3 pos, Quaternion rotation, float lifetime, float scaleValue)
        {
            //Skip local spawning if we are the authority. We spawn FX on the owner client before sending the message
            if (!IsAuthority())
                InternalSpawnSpiritBombExplosion(fxName, pos, rotation, lifetime, scaleValue);

            // The server always rebroadcasts, so every client receives the explosion.
            CallRpcSpawnSpiritBombExplosionFX(fxName, pos, rotation, lifetime, scaleValue);
        }

        [ClientRpc]
        void RpcSpawnSpiritBombExplosionFX(string fxName, Vector3 pos, Quaternion rotation, float lifetime, float scaleValue)
        {
            //Do nothing if we are the server
            if (IsServer())
                return;

            InternalSpawnSpiritBombExplosion(fxName, pos, rotation, lifetime, scaleValue);
        }

        void InternalSpawnSpiritBombExplosion(string fxName, Vector3 pos, Quaternion rotation, float lifetime, float scaleValue)
        {
            // fxName must match an asset name in the bundle; if the load returns null, nothing is
            // spawned or shaken.
            GameObject fx = GokuAssets.LocalAssetBundle.LoadAsset<GameObject>(fxName);

            if (fx != null)
            {
                // The child effect is scaled to scaleValue minus 0.5, so 1.5 becomes 1.0, while
                // the camera shake gets the unreduced value.
                SpiritbombSkill.ScaleSpiritBombFx(fx.transform.Find("ElectricBall_Exp").gameObject, scaleValue - 0.5f);
                MainPlugin.SpawnFX(fx, pos, rotation, lifetime);
                SpiritBombProjectile.DoCameraShake(pos, scaleValue);
            }
        }

        public void SpawnSpiritBombExplosionNetworked(GameObject fx, Vector3 pos, Quaternion rotation, float lifetime, float scaleValue)
        {
            if (IsServer())
                CallRpcSpawnSpiritBombExplosionFX(fx.name, pos, rotation, lifetime, scaleValue);

            else CallCmdSpawnSpiritBombExplosionFX(fx.name, pos, rotation, lifetime, scaleValue);
        }

        [Command]
        void CmdSetLatestSpiritBombScale(GameObject characterGO, float sbScaleValue)
        {
            // When the server is itself the authority, it neither stores nor relays the value
            // here.
            if (IsAuthority())
                return;

            characterGO.GetComponent<SpiritbombHandler>().m_latestScaleValue = sbScaleValue;
            CallRpcSetLatestSpiritBombScale(characterGO, sbScaleValue);
        }

        [ClientRpc]
        void RpcSetLatestSpiritBombScale(GameObject characterGO, float sbScaleValue)
        {
            // Every client except the authority applies the scale.
            if (IsAuthority())
                return;

            characterGO.GetComponent<SpiritbombHandler>().m_latestScaleValue = sbScaleValue;
        }

        public void SendLatestSpiritBombScale(GameObject characterGO, float sbScaleValue)
        {
            if (IsServer())
                CallRpcSetLatestSpiritBombScale(characterGO, sbScaleValue);

            else CallCmdSetLatestSpiritBombScale(characterGO, sbScaleValue);
        }
        #endregion
    }
}
