/*
 * Holds the character still for cutsceneTime seconds with gravity off and stuns blocked, then
 * returns to the main state. On the authority it can first move an airborne body to the nearest
 * ground node and change the camera, and it restores both gravity and the camera on exit.
 */
using EntityStates;
using RoR2;
using RoR2.Networking;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{    
    class TransformationCutsceneState : CharacterModSkillState
    {
        public bool forceToGround = true;

        private Vector3 m_originalCameraPosition;

        public float cutsceneTime;

        public bool lerpingZoomCam;

        public bool instantZoomCam;

        public override void OnEnter()
        {
            base.OnEnter();
            if (!isAuthority)
            {
                return;
            }
            // A temporary SpawnCard with a helper prefab is placed at the nearest ground node for
            // the body's hull, and the body is teleported there. Both the helper and the card are
            // then destroyed.
            if (forceToGround && !characterMotor.isGrounded)
            {
                SpawnCard spawnCard = ScriptableObject.CreateInstance<SpawnCard>();
                spawnCard.hullSize = characterBody.hullClassification;
                spawnCard.nodeGraphType = RoR2.Navigation.MapNodeGroup.GraphType.Ground;
                spawnCard.prefab = Resources.Load<GameObject>("SpawnCards/HelperPrefab");
                GameObject helperObject = DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(spawnCard, new DirectorPlacementRule
                {
                    placementMode = DirectorPlacementRule.PlacementMode.NearestNode,
                    position = characterBody.transform.position
                }, RoR2Application.rng));
                if (helperObject)
                {
                    TeleportHelper.TeleportBody(characterBody, helperObject.transform.position);
                    GameObject teleportEffectPrefab = Run.instance.GetTeleportEffectPrefab(characterBody.gameObject);
                    if (teleportEffectPrefab)
                    {
                        EffectManager.SimpleEffect(teleportEffectPrefab, helperObject.transform.position, Quaternion.identity, true);
                    }
                    Destroy(helperObject);
                }
                Destroy(spawnCard);
            }
            // Cached before any zoom so OnExit can restore it.
            m_originalCameraPosition = cameraTargetParams.cameraParams.standardLocalCameraPos;
            if (instantZoomCam)
            {
                // Halves the offset and pins y, so an offset of (0, 1, -10) becomes (0, -2.7, -5).
                cameraTargetParams.cameraParams.standardLocalCameraPos /= 2f;
                cameraTargetParams.cameraParams.standardLocalCameraPos.y = -2.7f;
            }

            m_canBeStunned = false;
            characterMotor.useGravity = false;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Checked before the zoom, so a cutsceneTime of 0 leaves on the first tick.
            if (fixedAge > cutsceneTime)
            {
                outer.SetNextStateToMain();
                return;
            }
            if (lerpingZoomCam)
            {
                // Moves the camera 1.5 × deltaTime of the remaining way toward (0, -1.5, -3.5)
                // each tick, so it eases in rather than snapping.
                cameraTargetParams.cameraParams.standardLocalCameraPos = Vector3.Lerp(cameraTargetParams.cameraParams.standardLocalCameraPos, new Vector3(0, -1.5f, -3.5f), Time.deltaTime * 1.5f);
            }
            // Velocity is zeroed on every peer each tick to hold the body in place during the
            // cutscene.
            characterMotor.velocity = Vector3.zero;
        }

        public override void OnExit()
        {
            base.OnExit();
            if (!isAuthority)
            {
                return;
            }
            characterMotor.useGravity = true;
            cameraTargetParams.cameraParams.standardLocalCameraPos = m_originalCameraPosition;
        }
    }
}
