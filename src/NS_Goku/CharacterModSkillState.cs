/*
 * Shared base for this character's skill states, built on RoR2's BaseSkillState. On entry, the
 * authoritative instance caches the character's handler components and its NetworkUser. It also
 * prepares reusable message containers, which later calls use to play animations, spawn objects
 * and set animator speed across the network. The base also supplies ordinary ground movement that
 * skills can run each tick: gather input, steer motor and facing, and handle jump and sprint along
 * with the camera mode. Subclasses must call base.OnEnter first, because on non-authority
 * instances the handler getters stay null and the containers are never created.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{
    public class CharacterModSkillState : EntityStates.BaseSkillState
    {
        /// <summary>
        /// Reused for every networked animation request, so each call overwrites its fields before
        /// sending; it is created only on the authority in OnEnter.
        /// </summary>
        CharacterMainPlugin.AnimatorPlayAnimationContainer netPlayAnimationContainer;
        CharacterMainPlugin.ClientAnimatorFloatContainer netFloatContainer;
        CharacterMainPlugin.GameObjectSpawnContainer netGameObjectSpawnContainer;
        protected UnityEngine.Networking.NetworkIdentity m_thisInstance;
        protected NetworkUser m_thisUser;
        private NetworkComponent m_networkComponent;

        /// <summary>
        /// Scales the attack-speed-derived animation speed in GetAnimationTime;
        /// m_skillAttackSpeedCap is the upper limit applied after that scaling, so with both left
        /// at 1 the speed never exceeds 1.
        /// </summary>
        protected float m_animationSpeedMulti = 1.0f;
        protected float m_skillAttackSpeedCap = 1.0f;

        protected CharacterModelSwap m_characterModelSwap;
        private TransformationHandler m_transformationHandler;
        private KiHandler m_kihandler;
        private DashHandler m_dashHandler;
        private BonusStatHandler m_bonusStatHandler;
        private FlightHandler m_flightHandler;

        /// <summary>
        /// Starts at 1 and only grows, through UpdateChargeMult; skills read it via GetChargeMult.
        /// </summary>
        private float m_chargeMult = 1.0f;
        public bool m_canBeStunned = true;
        public bool m_allowHover = false;

        public const float baseDamageMult = 100f;//Damage multiplier shown as a percentage in skill descriptions
        protected const float FXDuration = 2f;
        public const string IdleAnimationStateName = "Idle";
        public const string IdleUpperAnimationStateName = "UpperIdle";

        /// <summary>
        /// Filled by MainStateGatherInputs each tick: jump is true only on the frame the button was
        /// pressed, sprint for as long as it is held.
        /// </summary>
        protected bool jumpInputReceived;
        protected bool sprintInputReceived;

        private Vector3 moveVector = Vector3.zero;
        private Vector3 aimDirection = Vector3.forward;

        #region Getters
        public TransformationHandler GetTransformationHandler()
        {
            return m_transformationHandler;
        }

        public KiHandler GetKiHandler()
        {
            return m_kihandler;
        }

        public DashHandler GetDashHandler()
        {
            return m_dashHandler;
        }

        public BonusStatHandler GetBonusStatHandler()
        {
            return m_bonusStatHandler;
        }

        public NetworkComponent GetNetworkComponent()
        {
            return m_networkComponent;
        }

        public FlightHandler GetFlightHandler()
        {
            return m_flightHandler;
        }

        public float GetChargeMult()
        {
            return m_chargeMult;
        }
        #endregion

        public override void OnEnter()
        {
            base.OnEnter();
            // Fetched on every instance, while everything below is cached only on the authority,
            // so non-authority code must not rely on the other getters.
            m_networkComponent = base.gameObject.GetComponentInChildren<NetworkComponent>();

            if (GetNetworkComponent().IsAuthority())
            {
                m_characterModelSwap = base.gameObject.GetComponentInChildren<CharacterModelSwap>();
                m_transformationHandler = base.gameObject.GetComponentInChildren<TransformationHandler>();
                m_kihandler = base.gameObject.GetComponentInChildren<KiHandler>();
                m_dashHandler = base.gameObject.GetComponentInChildren<DashHandler>();
                m_bonusStatHandler = base.gameObject.GetComponentInChildren<BonusStatHandler>();
                m_flightHandler = base.gameObject.GetComponentInChildren<FlightHandler>();

                m_thisInstance = GetComponent<NetworkIdentity>();
                // Picks the first NetworkUser whose netId equals this object's NetworkIdentity
                // netId, or null when none matches; it is passed as the user on every outgoing
                // request.
                m_thisUser = NetworkUser.readOnlyInstancesList.Where(x => x.netId == m_thisInstance.netId).FirstOrDefault();

                netPlayAnimationContainer = new CharacterMainPlugin.AnimatorPlayAnimationContainer();
                netPlayAnimationContainer.characterDirectionGO = characterDirection.gameObject;

                netGameObjectSpawnContainer = new CharacterMainPlugin.GameObjectSpawnContainer();
            }
        }

        protected bool IsCurrentAnimationStateRunning(string stateName, int layerIdx)
        {
            AnimatorStateInfo currentAnimatorStateInfo = base.characterDirection.modelAnimator.GetCurrentAnimatorStateInfo(layerIdx);
            return currentAnimatorStateInfo.IsName(stateName);
        }

        protected bool IsCurrentlyTransitioningState(int layerIdx)
        {
            return base.characterDirection.modelAnimator.IsInTransition(layerIdx);
        }

        protected Vector3 GetAimRayDirectionXZ()
        {
            var aimDirVector = base.GetAimRay().direction;
            aimDirVector.y = 0f;
            return aimDirVector;
        }

        protected Vector3 GetAimRayDirection()
        {
            return base.GetAimRay().direction;
        }

        /// <summary>
        /// While ki is above zero and the state has lasted at least minimumTime seconds, the
        /// multiplier grows by deltaTime times the transformation modifier and ki drops by kiDrain
        /// per second. Example: a modifier of 1 over one 0.02 s step adds 0.02 to the multiplier
        /// and removes kiDrain × 0.02 ki. Needs both handlers, so it works only on the authority.
        /// </summary>
        protected void UpdateChargeMult(float kiDrain, float minimumTime)
        {
            if (GetKiHandler().GetCurrentKi() > 0 && this.fixedAge >= minimumTime)
            {
                m_chargeMult += Time.deltaTime * GetTransformationHandler().GetChargeMultModBasedOnCurrentTransformations();
                GetKiHandler().AddCurrentKi(-kiDrain * Time.deltaTime);
            }
        }

        protected void AddCameraRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax)
        {
            base.cameraTargetParams.AddRecoil(verticalMin, verticalMax, horizontalMin, horizontalMax);
        }

        public void PlayAnimationNetworked(string animName, float transitionTime = 0.0f, int layerIdx = 0)
        {
            // Only the authority starts animations; other peers receive them through the requests
            // below.
            if (isAuthority)
            {
                // A dead body is never sent back to Idle, so a death animation is not overridden.
                if (!base.characterBody.healthComponent.alive)
                {
                    if (animName == IdleAnimationStateName)
                    {
                        return;
                    }
                }

                if (GetNetworkComponent() != null)
                {
                    netPlayAnimationContainer.animName = animName;
                    netPlayAnimationContainer.transitionTime = transitionTime;
                    netPlayAnimationContainer.layerIdx = layerIdx;

                    // A host sends the request toward clients; a client plays the animation
                    // locally at once and then asks the server, so the owner sees no delay.
                    if (GetNetworkComponent().IsServer())
                    {
                        CharacterMainPlugin.NetClientRequestAnimatorPlayAnimation.Invoke(netPlayAnimationContainer, m_thisUser);
                    }
                    else
                    {
                        CharacterMainPlugin.AnimatorPlayAnimation(characterDirection.modelAnimator, netPlayAnimationContainer.animName, netPlayAnimationContainer.transitionTime, netPlayAnimationContainer.layerIdx);
                        CharacterMainPlugin.NetServerRequestAnimatorPlayAnimation.Invoke(netPlayAnimationContainer, m_thisUser);
                    }
                }
                else
                {
                    CharacterMainPlugin.DebugLog("Cant network PlayAnimationNetworked; GetNetworkComponent() NULL");
                }
            }
        }

        /// <summary>
        /// Sends only fx.name, so receivers must resolve the object by name; lifetime and particle
        /// scale of -1 are passed through as given.
        /// </summary>
        public void SpawnGONetworked(GameObject fx, Vector3 pos, Quaternion rotation, float lifetime = -1.0f, float particleScale = -1.0f)
        {
            if (isAuthority)
            {
                if (GetNetworkComponent() != null)
                {
                    netGameObjectSpawnContainer.objToSpawnName = fx.name;
                    netGameObjectSpawnContainer.objLocation = pos;
                    netGameObjectSpawnContainer.objRotation = rotation;
                    netGameObjectSpawnContainer.objLifetime = lifetime;
                    netGameObjectSpawnContainer.objParticleScale = particleScale;

                    if (GetNetworkComponent().IsServer())
                    {
                        CharacterMainPlugin.NetClientRequestGameObjectSpawn.Invoke(netGameObjectSpawnContainer, m_thisUser);
                    }
                    else
                    {
                        CharacterMainPlugin.NetServerRequestGameObjectSpawn.Invoke(netGameObjectSpawnContainer, m_thisUser);
                    }
                }
                else
                {
                    CharacterMainPlugin.DebugLog("Cant network PlayAnimationNetworked; GetNetworkComponent() NULL");
                }
            }
        }

        /// <summary>
        /// Converts attack speed to animation speed using half its bonus: speed = (attackSpeed - 1)
        /// × 0.5 + 1, times m_animationSpeedMulti, capped at m_skillAttackSpeedCap. Example:
        /// attackSpeed 2 gives 1.5, × 0.8 = 1.2, under a cap of 3. The result sets the animator's
        /// speedScale locally, is sent to the server, and divides the clip length, so a 1 s clip
        /// lasts about 0.83 s.
        /// </summary>
        protected float GetAnimationTime(string clipName)
        {
            float speed = ((base.characterBody.attackSpeed - 1) * 0.5f) + 1;
            speed = Mathf.Min(speed * m_animationSpeedMulti, m_skillAttackSpeedCap);
            base.characterDirection.modelAnimator.SetFloat("speedScale", speed);

            netFloatContainer = new CharacterMainPlugin.ClientAnimatorFloatContainer();
            netFloatContainer.characterDirection = base.characterDirection.gameObject;
            netFloatContainer.animFloat = speed;
            netFloatContainer.animName = "speedScale";

            CharacterMainPlugin.NetServerRequestAnimFloat.Invoke(netFloatContainer, m_thisUser);

            // Clip names match case-insensitively; First throws if no clip has that name.
            return base.characterDirection.modelAnimator.runtimeAnimatorController.animationClips.Where(x => x.name.ToLower().Equals(clipName.ToLower())).First().length / speed;
        }

        protected void ProcessMainStateMovement(bool allowJump = true)
        {
            // Gathering must run before handling so the motor uses this tick's input.
            MainStateGatherInputs();
            MainStateHandleMovements(allowJump);
        }

        protected void ResetMainStateMovement()
        {
            // Clears both motor and facing direction so the character stops steering.
            base.characterMotor.moveDirection = Vector3.zero;
            base.characterDirection.moveVector = Vector3.zero;
        }

        private void MainStateGatherInputs()
        {
            if (inputBank != null)
            {
                this.moveVector = inputBank.moveVector;
                this.aimDirection = inputBank.aimDirection;
                this.jumpInputReceived = inputBank.jump.justPressed;
                sprintInputReceived = inputBank.sprint.down;
            }
        }

        private void MainStateHandleMovements(bool allowJump = true)
        {
            base.characterMotor.moveDirection = this.moveVector;

            // Faces the aim direction while the body is aiming, otherwise the travel direction.
            base.characterDirection.moveVector = characterBody && characterBody.shouldAim ? this.aimDirection : this.moveVector;
            if (base.isAuthority)
            {
                if (allowJump)
                {
                    MainStateProcessJump();
                }
                bool sprinting = sprintInputReceived;
                // Sprint needs a move input longer than 0.5, so a slight stick tilt or no input
                // cancels it.
                if (moveVector.magnitude <= 0.5f)
                {
                    sprinting = false;
                }
                if (cameraTargetParams != null)
                {
                    // Switches only between Standard and Sprinting; any other camera aim mode is
                    // left alone.
                    if (sprinting)
                    {
                        if (cameraTargetParams.aimMode == CameraTargetParams.AimType.Standard)
                        {
                            cameraTargetParams.aimMode = CameraTargetParams.AimType.Sprinting;
                        }
                    }
                    else if (cameraTargetParams.aimMode == CameraTargetParams.AimType.Sprinting)
                    {
                        cameraTargetParams.aimMode = CameraTargetParams.AimType.Standard;
                    }
                }
                characterBody.isSprinting = sprinting;
            }
        }

        private void MainStateProcessJump()
        {
            // Jumps only on the press frame and while jumpCount is below maxJumpCount; each jump
            // increments the count.
            if (characterMotor != null && jumpInputReceived && characterBody && characterMotor.jumpCount < characterBody.maxJumpCount)
            {
                int itemCount = characterBody.inventory.GetItemCount(ItemIndex.JumpBoost);
                float horizontalBonus = 1f;
                float verticalBonus = 1f;
                // Jumps beyond the base count get 1.5× horizontal and vertical velocity.
                if (characterMotor.jumpCount >= characterBody.baseJumpCount)
                {
                    horizontalBonus = 1.5f;
                    verticalBonus = 1.5f;
                }
                else if (itemCount > 0f && characterBody.isSprinting)
                {
                    // Sprinting with JumpBoost items widens the horizontal boost; isSprinting
                    // still holds last tick's value here, since it is set after this call.
                    // Example: 1 item, acceleration × airControl = 20, moveSpeed 7: jumpBoostTime
                    // = √(10/20) ≈ 0.71, moveSpeedTime = 0.35, bonus ≈ (0.71 + 0.35) / 0.35 ≈ 3.0.
                    float jumpBoostTime = Mathf.Sqrt(10f * itemCount / (characterBody.acceleration * characterMotor.airControl));
                    float moveSpeedTime = characterBody.moveSpeed / (characterBody.acceleration * characterMotor.airControl);
                    horizontalBonus = (jumpBoostTime + moveSpeedTime) / moveSpeedTime;
                }
                MainStateApplyJumpVelocity(characterMotor, characterBody, horizontalBonus, verticalBonus);
                characterMotor.jumpCount++;
            }
        }

        private void MainStateApplyJumpVelocity(CharacterMotor characterMotor, CharacterBody characterBody, float horizontalBonus, float verticalBonus, bool vault = false)
        {
            // The non-vault path flattens and normalizes the move direction, so a jump with zero
            // input is purely vertical; the vault path uses moveDirection unchanged as the
            // velocity.
            Vector3 newVel = characterMotor.moveDirection;
            if (vault)
            {
                characterMotor.velocity = newVel;
            }
            else
            {
                newVel.y = 0f;
                newVel.Normalize();
                characterMotor.velocity = newVel * characterBody.moveSpeed * horizontalBonus;
                characterMotor.velocity.y = characterBody.jumpPower * verticalBonus;
            }

            // Forces the motor off the ground so ground snapping does not cancel the new upward
            // velocity this frame.
            characterMotor.Motor.ForceUnground();
        }

        /// <summary>
        /// Plays the sound and increments the model swap's hide counter. With allowBonusDistance,
        /// root motion carries the character straight to targetLocation; otherwise it moves 50
        /// units along aimDirection, taken as a unit vector.
        /// </summary>
        protected void DoTeleport(Vector3 aimDirection, Vector3 targetLocation, bool allowBonusDistance)
        {
            CharacterMainPlugin.PlaySoundEvent(base.characterBody.gameObject, Sounds.transmission, 100);

            if (m_characterModelSwap != null)
            {
                m_characterModelSwap.AddHideBodyCounter();
            }

            if (characterMotor)
            {
                if (allowBonusDistance)
                {
                    characterMotor.rootMotion += targetLocation - transform.position;
                }
                else
                {
                    characterMotor.rootMotion += aimDirection * 50.0f;
                }
            }
        }

        protected bool HasSkill(string skillNameToFind)
        {
            // Checks every GenericSkill on the activator slot's GameObject, comparing skill names
            // exactly; returns false when none match.
            GenericSkill[] genericSkillComps = activatorSkillSlot.GetComponents<GenericSkill>();
            foreach (var genericSkill in genericSkillComps)
            {
                if(genericSkill.skillDef.skillName == skillNameToFind)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
