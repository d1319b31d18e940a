/*
 * Runs the charge-and-fire beam skill. OnEnter starts the charge: animation, sounds, a stat bonus
 * and a coroutine on the model component. Update drains Ki while the button is held and fires once
 * CanFireKamehameha allows it. Firing sets m_hasKamehamehaFired, which releases MainCoroutine. The
 * coroutine spawns the beam effects and applies fifteen capsule-shaped damage ticks, then sets
 * m_hasKamehamehaFinished. FixedUpdate sees that flag and returns to the main state. Input, firing
 * and damage run only on the authority. Other clients only show the charge effect and leave after
 * the minimum charge time.
 */
using EntityStates;
using RoR2;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{
    public class KamehamehaSkill : CharacterModSkillState
    {
        /// <summary>
        /// Animator state names played on layer 1: the first while charging, the second when the
        /// beam is released.
        /// </summary>
        private string ChargeAnimationStateName = "Kamehameha_Skill_0";
        private string FireAnimationStateName = "Kamehameha_Skill_1";

        /// <summary>
        /// Charge time in seconds, checked against fixedAge. The beam cannot fire before the
        /// minimum and fires on its own at the maximum.
        /// </summary>
        private const float kamehamehaMinChargeTime = 0.75f;
        private const float kamehamehaMaxChargeTime = 100f;
        public const float kamehamehaBaseDamageMult = 12f;
        public const float kamehamehaDamageChargeAddMult = 10f;
        public const int kamehamehaNumHits = 15;

        /// <summary>
        /// Counts the teleports still allowed in this state. OnEnter sets it to 1 only when the
        /// skill is owned, so there is at most one teleport per charge.
        /// </summary>
        private int m_canInstantTransmission;
        public const float baseKiDrainPerSecond = 15f;
        public const float addKiDrainPerSecond = 30f;

        public const string m_bsbName = "KamehamehaBonus";
        public const float m_baseArmorAdd = 25f;
        public const float m_multMovementSpeed = 0.5f;

        private float kamehamehaDuration = 1.5f;
        private float kamehamehaBaseRange = 60f;
        private float kamehamehaRangePerCharge = 30f;
        private float kamehamehaBaseRadius = 1.2f;
        private float kamehamehaRadiusChargeAdd = 0.33f;
        private float kamehamehaCoeff = 1f;

        public const float BaseKiCost = 30f;

        private Transform m_handRightBone;
        private Transform m_handLeftBone;
        private GameObject currentBeamFX;
        private GameObject currentChargeFX;
        protected Vector3 currentBeamDirection = Vector3.zero;
        
        /// <summary>
        /// Set by FireKamehameha to release MainCoroutine; MainCoroutine sets the finished flag
        /// once the last damage tick and the particle stop are done.
        /// </summary>
        private bool m_hasKamehamehaFired;
        private Coroutine m_mainCoroutine;
        private bool m_hasKamehamehaFinished;

        private uint m_kamehamehaChargeSoundEventID;
        private uint m_kamehamehaChargeVoiceSoundEventID;

        public static string GetSkillDescription()
        {
            return CharacterMainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0"))
                                 + "\nCharge and unleash a Kamehameha, Dealing " + CharacterMainPlugin.CreateDamageDescription(GetDisplayBaseDamage()) + " over the course of the blast! " +
                                 "\nConsume additional Ki and increase damage by " + CharacterMainPlugin.CreateDamageDescription(GetDisplayDamagePerCharge()) + " per second of charging!" +
                                 "\n" + CharacterMainPlugin.ColorText("Ki consumption gradually increases the longer you charge!", CharacterMainPlugin.EXTRAINFO_HEX_COLOUR);
        }

        /// <summary>
        /// Unlike the in-state damage, the display values include baseDamageMult.
        /// </summary>
        public static string GetDisplayBaseDamage()
        {
            return (kamehamehaBaseDamageMult * baseDamageMult).ToString();
        }

        public static string GetDisplayMaxDamage()
        {
            return (kamehamehaBaseDamageMult * baseDamageMult +
                (kamehamehaDamageChargeAddMult * baseDamageMult) * (kamehamehaMaxChargeTime - 1)).ToString();
        }

        /// <summary>
        /// Damage multiplier for the whole beam, before it is split across the hits. Example:
        /// chargeMult 1 gives 12, and chargeMult 3 gives 12 + 10 * 2 = 32.
        /// </summary>
        private float GetTotalKamehamehaDamageMult()
        {
            float chargeMult = GetChargeMult();
            return kamehamehaBaseDamageMult + kamehamehaDamageChargeAddMult * (chargeMult - 1);
        }

        public static string GetDisplayDamagePerCharge()
        {
            return (kamehamehaDamageChargeAddMult * baseDamageMult).ToString();
        }

        private bool HasValidHandBones()
        {
            return m_handRightBone != null && m_handLeftBone != null;
        }

        /// <summary>
        /// Midpoint of the two hand bones. Returns the world origin when either bone is missing, so
        /// callers that use it for placement depend on the bones having been found in OnEnter.
        /// </summary>
        private Vector3 GetCentreHandsPosition()
        {
            if (HasValidHandBones())
            {
                return (m_handRightBone.transform.position + m_handLeftBone.transform.position) / 2;
            }
            else
            {
                return Vector3.zero;
            }
        }

        /// <summary>
        /// After 0.75 s of charging, the beam fires on any of three triggers: the special button is
        /// released, the 100 s cap is reached, or Ki runs out. Releasing earlier only fires once
        /// 0.75 s is reached.
        /// </summary>
        private bool CanFireKamehameha()
        {
            return fixedAge >= kamehamehaMinChargeTime 
                && (characterBody.inputBank.skill4.down == false 
                || fixedAge >= kamehamehaMaxChargeTime 
                || GetKiHandler().GetCurrentKi() <= 0f);
        }

        /// <summary>
        /// Beam radius grows linearly with charge. Example: chargeMult 3 gives 1.2 + 0.33 * 2 =
        /// 1.86.
        /// </summary>
        private float GetKamehamehaRadius()
        {
            float chargeMult = GetChargeMult();
            return kamehamehaBaseRadius + kamehamehaRadiusChargeAdd * (chargeMult - 1f);
        }

        /// <summary>
        /// The hit capsule is 1.7 times the visual radius, so chargeMult 3 gives 1.86 * 1.7 =
        /// 3.162.
        /// </summary>
        private float GetKamehamehaRadiusForCollision()
        {
            return GetKamehamehaRadius() * 1.7f;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            m_handRightBone = this.characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.RightHand);
            m_handLeftBone = this.characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.LeftHand);
            // Only the owning client starts the coroutine, adds the stat bundle and arms the
            // teleport; OnExit undoes these under the same check.
            if (this.isAuthority)
            {
                PlayAnimationNetworked(ChargeAnimationStateName, 0f, 1);
                // The coroutine runs on m_characterModelSwap, so OnExit must stop it through that
                // same component.
                m_mainCoroutine = m_characterModelSwap.StartCoroutine(MainCoroutine());

                m_kamehamehaChargeSoundEventID = CharacterMainPlugin.PlaySoundEvent(this.characterBody.gameObject, Sounds.kamehameha_charge, 100);
                m_kamehamehaChargeVoiceSoundEventID = CharacterMainPlugin.PlayVoiceSoundEvent(this.characterBody.gameObject, Sounds.kamehameha_charge_voice, 100);

                // Adds 25 flat armour and a moveSpeed entry of -0.5 for the length of the state;
                // OnExit removes the bundle by this name.
                BonusStatBundle newBSB = new BonusStatBundle(m_bsbName);
                newBSB.AddBonusStat("armor", false, m_baseArmorAdd);
                newBSB.AddBonusStat("moveSpeed", true, -m_multMovementSpeed);
                GetBonusStatHandler().AddBonusStatBundle(newBSB);

                if (this.HasSkill("Instant Transmission"))
                {
                    m_canInstantTransmission = 1;
                }

                m_allowHover = true;
            }

            // Spawned on every client at the origin with a -1 lifetime; Update moves it to the
            // hands each frame until FireKamehameha or OnExit destroys it.
            currentChargeFX = CharacterMainPlugin.SpawnFX(Assets.KamehamehaChargeFX, Vector3.zero, Quaternion.identity, -1f);
        }

        public override void Update()
        {
            base.Update();

            if (currentChargeFX && HasValidHandBones())
            {
                currentChargeFX.transform.position = GetCentreHandsPosition();
            }

            if (isAuthority) //only owner can fire kamehameha
            {
                if (m_hasKamehamehaFired == false)
                {
                    // Only the charge-dependent part is scaled by cooldownScale. Example:
                    // chargeMult 2 and cooldownScale 1 give 15 + 30 * 1 = 45 Ki per second.
                    float kiDrainMult = baseKiDrainPerSecond + (addKiDrainPerSecond * (GetChargeMult() - 1)) * activatorSkillSlot.cooldownScale;
                    // UpdateChargeMult receives this drain rate and the minimum charge time;
                    // GetChargeMult then reads the result for damage, range, radius and effect
                    // size.
                    UpdateChargeMult(kiDrainMult, kamehamehaMinChargeTime);

                    characterDirection.moveVector = GetAimRayDirectionXZ();

                    StartAimMode(2f, true);
                    ProcessMainStateMovement(true);

                    if (CanFireKamehameha())
                    {
                        ResetMainStateMovement();
                        FireKamehameha();
                    }
                    else if (m_canInstantTransmission > 0 && inputBank.skill3.justPressed && GetKiHandler().GetCurrentKi() >= InstantTransmissionSkill.BaseKiCost)
                    {
                        Ray realAimRay = GetAimRay();
                        Vector3 teleportPos = Vector3.zero;
                        bool hasHit = false;
                        // Casts up to 50 units against world geometry. On a miss, DoTeleport
                        // receives a zero position and hasHit false, and it decides what to do.
                        if (Physics.Raycast(realAimRay.origin, GetAimRayDirection(), out RaycastHit raycastHit, 50f, LayerIndex.world.mask))
                        {
                            teleportPos = raycastHit.point;
                            hasHit = true;
                        }
                        DoTeleport(GetAimRayDirection(), teleportPos, hasHit);

                        m_characterModelSwap.Invoke("RemoveHideBodyCounter", 0.1f);
                        this.m_canInstantTransmission--;
                        GetKiHandler().AddCurrentKi(-InstantTransmissionSkill.BaseKiCost);
                        // Returning skips the rest of this frame's charge logic after the
                        // teleport.
                        return;
                    }
                }
                else
                {
                    // After firing, gravity is off and velocity is zeroed each frame, so the
                    // character hangs in place while the beam runs; OnExit turns gravity back on.
                    base.characterMotor.useGravity = false;
                    base.characterMotor.velocity = Vector3.zero;
                }
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (m_hasKamehamehaFinished && isAuthority)
            {
                PlayAnimationNetworked(IdleUpperAnimationStateName, 0f, 1);
                this.outer.SetNextStateToMain();
                return;
            }

            // Non-owners never see the fire flag, so they leave after the minimum charge time.
            if(!isAuthority && fixedAge > kamehamehaMinChargeTime)
            {
                this.outer.SetNextStateToMain();
            }
        }

        private IEnumerator MainCoroutine()
        {
            yield return new WaitUntil(() =>{return this.m_hasKamehamehaFired;});
            // Short delay between the fire animation starting and the beam appearing.
            yield return new WaitForSeconds(0.15f);

            SpawnKamehamehaFX();

            // Damage, start, end and direction are taken once here, so the beam's hit area does
            // not follow aim changes during the 1.5 s.
            float totalKamehamehaDamageMult = GetTotalKamehamehaDamageMult();

            float finalPerHitDamageMult = totalKamehamehaDamageMult / kamehamehaNumHits;
            Vector3 finalStartPosition = GetCentreHandsPosition();
            // Range is 60 plus 30 per extra charge. Example: chargeMult 3 gives 60 + 30 * 2 = 120
            // units along the aim.
            Vector3 finalEndPosition = (GetCentreHandsPosition()) + (GetAimRayDirection() * kamehamehaBaseRange) +
                GetAimRayDirection() * (kamehamehaRangePerCharge * (GetChargeMult() - 1));

            currentBeamDirection = (finalEndPosition - finalStartPosition).normalized;

            for (int kamehameahIndex = 0; kamehameahIndex < kamehamehaNumHits; kamehameahIndex++)
            {
                // Each tick re-queries the capsule, so an enemy inside for every tick takes all 15
                // hits. Example: total 32 gives 32 / 15 ≈ 2.13 per hit, one tick every 1.5 / 15 =
                // 0.1 s.
                Collider[] kamehamehaCollisions = CollectEnemies(GetKamehamehaRadiusForCollision(), finalStartPosition, finalEndPosition);

                ColliderDamage(kamehamehaCollisions, finalPerHitDamageMult, kamehamehaCoeff);
                yield return new WaitForSeconds(kamehamehaDuration / kamehamehaNumHits);
            }
            
            //cleanup local kamehameha fx 
            if (currentBeamFX)
            {
                ParticleSystem[] particleSystems = currentBeamFX.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem ps in particleSystems)
                {
                    // Stopping emission lets the particles already in flight fade out instead of
                    // vanishing.
                    ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
            }


            m_hasKamehamehaFinished = true;
        }

        /// <summary>
        /// Makes the beam effect longer as charge grows. The "Line" system's start speed is
        /// multiplied by scaleVal. The "Head" system's shape is pushed forward by startSpeed *
        /// (scaleVal - 1) * 2: with startSpeed 5 and scaleVal 2 that is 10 units on z. Systems with
        /// other names are left unchanged.
        /// </summary>
        private void ScaleKamehamehaFXDistance(float scaleVal)
        {
            if (currentBeamFX != null)
            {
                ParticleSystem[] particleSystems = currentBeamFX.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particleSystem in particleSystems)
                {
                    var main = particleSystem.main;
                    var shape = particleSystem.shape;
                    if (particleSystem.name == "Line")
                    {
                        main.startSpeed = (main.startSpeed.constant * scaleVal);
                        continue;
                    }
                    else if (particleSystem.name == "Head")
                    {
                        shape.position += new Vector3(0, 0, main.startSpeed.constant * ((scaleVal - 1) * 2));
                        continue;
                    }
                }
            }
        }

        private void SpawnKamehamehaFX()
        {
            float chargeMult = GetChargeMult();
            // Starts the beam ahead of the left hand, further out with more charge. Example:
            // chargeMult 1 gives 0.6 units and chargeMult 3 gives 1.2.
            Vector3 fxPos = m_handLeftBone.transform.position + GetAimRayDirection() * 0.6f * (0.5f + 0.5f * chargeMult);
            // Faces the aim direction, then pitches 2.5 degrees about the local x axis.
            Quaternion fxRot = Quaternion.LookRotation(GetAimRayDirection(), Vector3.up) * Quaternion.Euler(-2.5f, 0f, 0f);
            float scaleVal = GetKamehamehaRadius();
            // The networked copy is passed the radius as its scale. The local copy below is scaled
            // here by hand, both in particle size and in distance.
            SpawnGONetworked(Assets.KamehamehaFX, fxPos, fxRot, kamehamehaDuration, scaleVal);

            currentBeamFX = CharacterMainPlugin.SpawnFX(Assets.KamehamehaFX, fxPos, fxRot, kamehamehaDuration);
            if (currentBeamFX)
            {
                ParticleSystem[] particleSystems = currentBeamFX.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem ps in particleSystems)
                {
                    var main = ps.main;
                    main.startSize = (main.startSize.constant * scaleVal);
                }
            }

            ScaleKamehamehaFXDistance(chargeMult); 
        }

        private void FireKamehameha()
        {
            // Setting this flag is what releases MainCoroutine and switches Update into the hover
            // branch.
            m_hasKamehamehaFired = true;

            PlayAnimationNetworked(IdleAnimationStateName, 0f, 0);

            m_characterModelSwap.SetChestTargetLookAt(transform.position + GetAimRayDirection() * 10f);

            DestroyCurrentChargeFX();
            PlayAnimationNetworked(FireAnimationStateName, 0f, 1);

            CharacterMainPlugin.StopSoundEvent(ref m_kamehamehaChargeSoundEventID);
            CharacterMainPlugin.StopSoundEvent(ref m_kamehamehaChargeVoiceSoundEventID);
            CharacterMainPlugin.PlaySoundEvent(this.characterBody.gameObject, Sounds.kamehameha_fire, 100);
            CharacterMainPlugin.PlayVoiceSoundEvent(this.characterBody.gameObject, Sounds.kamehameha_fire_voice, 100);

            Wave wave = new Wave
            {
                amplitude = Mathf.Min(0.1f + 0.1f * GetChargeMult(), 2),
                frequency = 50,
                cycleOffset = 0,
            };
            ShakeEmitter.CreateSimpleShakeEmitter(transform.position, wave, kamehamehaDuration + 0.1f, 200, false);
        }

        private Collider[] CollectEnemies(float radius, Vector3 positionStart, Vector3 positionEnd)
        {
            return Physics.OverlapCapsule(positionStart, positionEnd, radius, LayerIndex.entityPrecise.mask);
        }

        /// <summary>
        /// Damages each body once per call, even when several of its colliders overlap, by
        /// remembering the HurtBoxGroups already hit. It skips the caster's own health component
        /// and members of the caster's team. Damage is damageStat times the per-hit multiplier,
        /// with stun and a 500 force along the beam, and is sent as a request through
        /// NetRequestDoDamage. Returns whether any target was hit.
        /// </summary>
        private bool ColliderDamage(Collider[] colliders, float damageMulti, float coeff)
        {
            IEnumerable<Collider> validTargets = from x in colliders
                                                 where x.GetComponent<HurtBox>()
                                                 select x;
            List<HurtBoxGroup> hitGroups = new List<HurtBoxGroup>();

            foreach (Collider collider in validTargets)
            {
                HurtBox hurtBox = collider.GetComponentInChildren<HurtBox>();
                if (!(hurtBox == null || hurtBox.healthComponent == healthComponent || hitGroups.Where((HurtBoxGroup x) => x == hurtBox.hurtBoxGroup).Count() > 0 || hurtBox.teamIndex == teamComponent.teamIndex))
                {
                    HealthComponent healthComponent = hurtBox.healthComponent;
                    hitGroups.Add(hurtBox.hurtBoxGroup);
                    DamageInfo damageInfo = new DamageInfo
                    {
                        damage = (damageStat * damageMulti),
                        attacker = gameObject,
                        procCoefficient = coeff,
                        position = hurtBox.transform.position,
                        crit = RollCrit(),
                        damageType = DamageType.Stun1s
                    };
                    float kamehamehaForce = 500;
                    damageInfo.force = currentBeamDirection * kamehamehaForce;
                    CharacterMainPlugin.ServerDamageContainer serverDamageContainer = new CharacterMainPlugin.ServerDamageContainer(damageInfo, healthComponent.gameObject);
                    CharacterMainPlugin.NetRequestDoDamage.Invoke(serverDamageContainer);

                    //spawn fxs
                    Vector3 closestPoint = hurtBox.collider.ClosestPoint(transform.position);
                    CharacterMainPlugin.SpawnFX(Assets.HitFX, closestPoint, Quaternion.identity);
                }
            }

            if (hitGroups == null)
            {
                return false;
            }
            return hitGroups.Count() > 0;
        }

        private void DestroyCurrentChargeFX()
        {
            //try to find and destroy
            if (currentChargeFX)
            {
                Destroy(currentChargeFX);
            }
            currentChargeFX = null;
        }

        private void DestroyCurrentBeamFX()
        {
            //try to find and destroy
            if (currentBeamFX)
            {
                Destroy(currentBeamFX);
            }
            currentBeamFX = null;
        }

        /// <summary>
        /// Runs on every exit, including interruption mid-beam. Stopping the coroutine ends the
        /// remaining damage ticks, and the flags are reset so the next entry starts in the charge
        /// phase.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            CharacterMainPlugin.StopSoundEvent(ref m_kamehamehaChargeSoundEventID);
            CharacterMainPlugin.StopSoundEvent(ref m_kamehamehaChargeVoiceSoundEventID);

            DestroyCurrentChargeFX();

            m_hasKamehamehaFired = false;
            m_hasKamehamehaFinished = false;

            if (this.isAuthority)
            {
                m_characterModelSwap.StopCoroutine(m_mainCoroutine);
                base.characterMotor.useGravity = true;
                GetBonusStatHandler().RemoveBonusStatBundle(m_bsbName);
                ResetMainStateMovement();

                m_characterModelSwap.SetChestTargetLookAt(Vector3.zero);
            }
        }

        /// <summary>
        /// Only interrupts of Vehicle priority or higher can cut this state short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }
    }
}
