/*
 * Base entity state for the character's skills, holding shared helpers for ki-costed hovering,
 * charge buildup, animation timing scaled by attack speed, networked animation and object
 * spawning, and movement that keeps walking, sprinting and jumping alive during a skill. OnEnter
 * finds the NetworkComponent. Only on the authority does it also cache the transformation, ki,
 * dash and bonus stat handlers, the model swap, the matching NetworkUser and the reusable message
 * containers, so the helpers that use them depend on running there. Subclasses call
 * ProcessMainStateMovement each tick to drive movement and ResetMainStateMovement to stop it.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;


namespace NS_Goku
{
    public class GokuSkillState : BaseSkillState
    {
        /// <summary>
        /// These handler fields stay null on non-authority instances, because OnEnter fills them
        /// only under IsAuthority.
        /// </summary>
        private TransformationHandler m_transformationHandler;
        private KiHandler m_kihandler;
        private DashHandler m_dashHandler;
        private BonusStatHandler m_bonusStatHandler;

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

        private NetworkComponent m_networkComponent;
        public NetworkComponent GetNetworkComponent()
        {
            return m_networkComponent;
        }

        protected CharacterModelSwap m_characterModelSwap;

        /// <summary>
        /// The animation and spawn containers are created once in OnEnter and overwritten before
        /// each send, while the float container is rebuilt on every GetAnimationTime call.
        /// </summary>
        private CharacterMainPlugin.AnimatorPlayAnimationContainer netPlayAnimationContainer;
        private CharacterMainPlugin.ClientAnimatorFloatContainer netFloatContainer;
        private CharacterMainPlugin.GameObjectSpawnContainer netGameObjectSpawnContainer;

        /// <summary>
        /// GetAnimationTime divides the clip length by this value, and a non-default
        /// customSpeedScale is stored here and stays for later calls.
        /// </summary>
        protected float m_animationSpeedMulti = 1;
        /// <summary>
        /// Upper bound on the attack-speed factor in GetAnimationTime. At the default of 1, attack
        /// speed can only make animations slower, never faster.
        /// </summary>
        protected float m_skillAttackSpeedCap = 1;

        private float m_chargeMult = 1;
        /// <summary>
        /// Fraction of max ki spent per second while hovering.
        /// </summary>
        private float m_hoverKiDrainRatePercent = 0.02f;

        private NetworkIdentity thisInstance;
        private NetworkUser thisUser;

        public float GetChargeMult()
        {
            return m_chargeMult;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            m_networkComponent = gameObject.GetComponentInChildren<NetworkComponent>();
            if (GetNetworkComponent().IsAuthority())
            {
                m_characterModelSwap = gameObject.GetComponentInChildren<CharacterModelSwap>();

                m_transformationHandler = gameObject.GetComponentInChildren<TransformationHandler>();
                m_kihandler = gameObject.GetComponentInChildren<KiHandler>();
                m_dashHandler = gameObject.GetComponentInChildren<DashHandler>();
                m_bonusStatHandler = gameObject.GetComponentInChildren<BonusStatHandler>();

                thisInstance = GetComponent<NetworkIdentity>();
                // FirstOrDefault yields null when no NetworkUser shares this object's netId, and
                // that null is what the network requests then receive.
                thisUser = NetworkUser.readOnlyInstancesList.Where(x => x.netId == thisInstance.netId).FirstOrDefault();

                netPlayAnimationContainer = new CharacterMainPlugin.AnimatorPlayAnimationContainer();
                netPlayAnimationContainer.characterDirectionGO = characterDirection.gameObject;

                netGameObjectSpawnContainer = new CharacterMainPlugin.GameObjectSpawnContainer();
            }
        }


        /// <summary>
        /// While jump is held and the character is airborne and falling, vertical speed is set to
        /// zero so the character hangs in place, at a cost of 2% of max ki per second. With max ki
        /// of 100 this drains 2 per second, and hovering needs more than 2 ki left.
        /// </summary>
        protected void AttemptHover()
        {
            if (inputBank.jump.down)
            {
                if (GetKiHandler())
                {
                    float hoverKiDrainRate = GetKiHandler().GetMaxKi() * m_hoverKiDrainRatePercent;
                    if (GetKiHandler().GetCurrentKi() > hoverKiDrainRate && !characterMotor.isGrounded && characterMotor.velocity.y < 0.0f)
                    {
                        characterMotor.velocity.y = 0.0f;
                        GetKiHandler().AddCurrentKi(-(hoverKiDrainRate * Time.deltaTime));
                    }
                }
            }
        }

        /// <summary>
        /// Aim direction flattened onto the ground plane. It is not renormalised, so its length
        /// shrinks as the aim tilts up or down.
        /// </summary>
        protected Vector3 GetAimRayDirectionXZ()
        {
            var retDir = GetAimRay().direction;
            retDir.y = 0;
            return retDir;
        }

        protected Vector3 GetAimRayDirection()
        {
            return GetAimRay().direction;
        }

        /// <summary>
        /// Once the state is at least minimumTime seconds old and ki remains, each call raises the
        /// charge multiplier by deltaTime times the transformation handler's modifier and drains
        /// kiDrain per second. For example, a modifier of 1.3 held for 2 seconds takes the
        /// multiplier from 1 to 3.6.
        /// </summary>
        protected void UpdateChargeMult(float kiDrain, float minimumTime)
        {
            if (GetKiHandler().GetCurrentKi() > 0 && fixedAge >= minimumTime)
            {
                m_chargeMult += Time.deltaTime * GetTransformationHandler().GetChargeMultModBasedOnCurrentTransformations();
                GetKiHandler().AddCurrentKi(-(kiDrain * Time.deltaTime));
            }
        }

        protected void AddCameraRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax)
        {
            cameraTargetParams.AddRecoil(verticalMin, verticalMax, horizontalMin, horizontalMax);
        }


        /// <summary>
        /// Acts only on the authority. A server sends the request to clients, while a client first
        /// plays the animation on its own animator and then sends the request to the server.
        /// </summary>
        public void PlayAnimationNetworked(string animName, float transitionTime = 0.0f)
        {
            if (isAuthority)
            {
                if (GetNetworkComponent() != null)
                {
                    this.netPlayAnimationContainer.animName = animName;
                    this.netPlayAnimationContainer.transitionTime = transitionTime;

                    if (GetNetworkComponent().IsServer())
                    {
                        CharacterMainPlugin.NetClientRequestAnimatorPlayAnimation.Invoke(netPlayAnimationContainer, thisUser);
                    }
                    else
                    {
                        CharacterMainPlugin.AnimatorPlayAnimation(this.characterDirection.modelAnimator, this.netPlayAnimationContainer.animName, this.netPlayAnimationContainer.transitionTime, this.netPlayAnimationContainer.layerIdx);
                        CharacterMainPlugin.NetServerRequestAnimatorPlayAnimation.Invoke(netPlayAnimationContainer, thisUser);
                    }
                }
                else
                {
                    CharacterMainPlugin.DebugLog("Cant network PlayAnimationNetworked; GetNetworkComponent() NULL");
                }
            }
        }

        /// <summary>
        /// Identifies the effect by its GameObject name and sends it with the position, rotation,
        /// lifetime and particle scale, which are passed on as given, including -1. A server sends
        /// to clients and a client sends to the server.
        /// </summary>
        public void SpawnGONetworked(GameObject fx, Vector3 pos, Quaternion rotation, float lifetime = -1, float particleScale = -1.0f)
        {
            if (isAuthority)
            {
                CharacterMainPlugin.DebugLog("GokuSkillState::SpawnGONetworked(): Spawning: "+fx.name);
                if (GetNetworkComponent() != null)
                {
                    this.netGameObjectSpawnContainer.objToSpawnName = fx.name;
                    this.netGameObjectSpawnContainer.objLocation = pos;
                    this.netGameObjectSpawnContainer.objRotation = rotation;
                    this.netGameObjectSpawnContainer.objLifetime = lifetime;
                    this.netGameObjectSpawnContainer.objParticleScale = particleScale;

                    if (GetNetworkComponent().IsServer())
                    {
                        CharacterMainPlugin.DebugLog("GokuSkillState::SpawnGONetworked(): Server calling client rpc");
                        CharacterMainPlugin.NetClientRequestGameObjectSpawn.Invoke(netGameObjectSpawnContainer, thisUser);
                        
                    }
                    else
                    {
                        CharacterMainPlugin.DebugLog("GokuSkillState::SpawnGONetworked(): client calling server rpc");
                        CharacterMainPlugin.NetServerRequestGameObjectSpawn.Invoke(netGameObjectSpawnContainer, thisUser);
                    }
                }
                else
                {
                    CharacterMainPlugin.DebugLog("Cant network PlayAnimationNetworked; GetNetworkComponent() NULL");
                }
            }
        }


        /// <summary>
        /// Sets the animator's speedScale from attack speed, sends that value to the server, and
        /// returns the named clip's length divided by m_animationSpeedMulti and by that speed. The
        /// clip name is matched ignoring case, and First throws if no clip by that name exists.
        /// </summary>
        protected float GetAnimationTime(string clipName, float customSpeedScale = 1.0f)
        {
            if (customSpeedScale != 1.0f)
            {
                m_animationSpeedMulti = customSpeedScale;
            }

            // Adjust time based on attackSpeedStat to make bars more consistent with outcome
            float attackSpeedStat = characterBody.attackSpeed;
            // Only half of the attack speed above 1 counts, and the result is then capped. Attack
            // speed 2.0 gives 1.5, which the default cap cuts to 1. Attack speed 0.8 gives 0.9, so
            // a 2-second clip lasts about 2.22 seconds.
            float realAttackSpeedAmount = ((attackSpeedStat - 1.0f) * 0.5f + 1.0f);

            // Cap speed to some value so animations dont look too fast
            realAttackSpeedAmount = Mathf.Min(realAttackSpeedAmount, m_skillAttackSpeedCap);

            // Set animator speed
            characterDirection.modelAnimator.SetFloat("speedScale", realAttackSpeedAmount);

            this.netFloatContainer = new CharacterMainPlugin.ClientAnimatorFloatContainer();
            this.netFloatContainer.animFloat = realAttackSpeedAmount;
            this.netFloatContainer.animName = "speedScale";
            // This send happens on every call, with no authority or server branch around it.
            CharacterMainPlugin.NetServerRequestAnimFloat.Invoke(netFloatContainer,thisUser);

            // Get totalDuration using animation state speeds
            return characterDirection.modelAnimator.runtimeAnimatorController.animationClips.Where(x => x.name.ToLower().Equals(clipName.ToLower())).First().length
                / m_animationSpeedMulti
                / realAttackSpeedAmount;
        }

        private Vector3 moveVector = Vector3.zero;
        private Vector3 aimDirection = Vector3.forward;

        /// <summary>
        /// Input is gathered before movement is applied, so movement uses this frame's values.
        /// </summary>
        protected void ProcessMainStateMovement()
        {
            MainStateGatherInputs();
            MainStateHandleMovements();
        }

        /// <summary>
        /// Clears both the motor's move direction and the facing vector, so the character stops
        /// moving and stops turning.
        /// </summary>
        protected void ResetMainStateMovement()
        {
            characterMotor.moveDirection = Vector3.zero;
            characterDirection.moveVector = Vector3.zero;
        }


        protected const string IdleAnimationStateName = "Idle";

        protected bool jumpInputReceived;
        protected bool sprintInputReceived;

        private void MainStateGatherInputs()
        {
            if (inputBank != null)
            {
                moveVector = inputBank.moveVector;
                aimDirection = inputBank.aimDirection;

                jumpInputReceived = inputBank.jump.justPressed;
                sprintInputReceived = inputBank.sprint.down;
            }
        }

        private void MainStateHandleMovements()
        {
            characterMotor.moveDirection = moveVector;
            // Faces the aim direction when the body wants to aim, and otherwise faces the way it
            // moves.
            characterDirection.moveVector = (characterBody && characterBody.shouldAim) ? aimDirection : moveVector;
            if (isAuthority)
            {
                MainStateProcessJump();
                bool sprinting = sprintInputReceived;
                // Sprint is dropped when the move input's length is 0.5 or less, so a light stick
                // push walks.
                if (moveVector.magnitude <= 0.5f)
                {
                    sprinting = false;
                }
                // Switches only between Standard and Sprinting, so any other aim mode is left
                // untouched.
                if (cameraTargetParams != null)
                {
                    if (sprinting)
                    {
                        if (cameraTargetParams.aimMode == RoR2.CameraTargetParams.AimType.Standard)
                        {
                            cameraTargetParams.aimMode = RoR2.CameraTargetParams.AimType.Sprinting;
                        }
                    }
                    else if (cameraTargetParams.aimMode == RoR2.CameraTargetParams.AimType.Sprinting)
                    {
                        cameraTargetParams.aimMode = RoR2.CameraTargetParams.AimType.Standard;
                    }
                }
                characterBody.isSprinting = sprinting;
            }
        }
        
        /// <summary>
        /// A jump is allowed while jumpCount is below maxJumpCount, and jumps past baseJumpCount
        /// get 1.5x horizontal and vertical speed. Otherwise, when sprinting while holding the item
        /// at index 76, horizontal speed is boosted. With one item, acceleration times airControl
        /// of 20 and moveSpeed of 7, the boost time is √0.5 ≈ 0.707 and the move time is 0.35,
        /// giving a bonus of about 3.02.
        /// </summary>
        private void MainStateProcessJump()
        {
            if (characterMotor != null && jumpInputReceived && characterBody && characterMotor.jumpCount < characterBody.maxJumpCount)
            {
                int itemCount = characterBody.inventory.GetItemCount((ItemIndex)76);
                float horizontalBonus = 1f;
                float verticalBonus = 1f;
                if (characterMotor.jumpCount >= characterBody.baseJumpCount)
                {
                    horizontalBonus = 1.5f;
                    verticalBonus = 1.5f;
                }
                else if (itemCount > 0.0f && characterBody.isSprinting)
                {
                    float jumpBoostTime = Mathf.Sqrt(10f * itemCount / (characterBody.acceleration * characterMotor.airControl));
                    float moveSpeedTime = characterBody.moveSpeed / (characterBody.acceleration * characterMotor.airControl);
                    horizontalBonus = (jumpBoostTime + moveSpeedTime) / moveSpeedTime;
                }

                MainStateApplyJumpVelocity(characterMotor, characterBody, horizontalBonus, verticalBonus, false);
                characterMotor.jumpCount++;
            }
        }

        /// <summary>
        /// A non-vault jump flattens and normalises the move direction, so horizontal speed is
        /// moveSpeed times the bonus however far the stick is pushed. A zero move direction stays
        /// zero and gives a straight-up jump, and vertical speed becomes jumpPower times its bonus.
        /// </summary>
        private void MainStateApplyJumpVelocity(CharacterMotor characterMotor, CharacterBody characterBody, float horizontalBonus, float verticalBonus, bool vault = false)
        {
            Vector3 newVel = characterMotor.moveDirection;
            if (vault)
            {
                characterMotor.velocity = newVel;
            }
            else
            {
                newVel.y = 0;
                newVel.Normalize();
                characterMotor.velocity = newVel * characterBody.moveSpeed * horizontalBonus;
                characterMotor.velocity.y = characterBody.jumpPower * verticalBonus;
            }

            // Forces the motor off the ground so it does not snap back to the ground on the frame
            // of the jump.
            characterMotor.Motor.ForceUnground();
        }
    }

}
