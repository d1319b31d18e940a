/*
 * Runs a charged beam skill. While Input_UniqueDownKey is held, the authority drains Ki through
 * UpdateChargeMult, builds charge, and may use Instant Transmission once. Releasing the key after
 * 0.75 s, reaching 100 s, or running out of Ki fires the beam. The charge multiplier then scales
 * damage, radius, range, effect length, spawn offset and shake. MainCoroutine waits for the fired
 * flag, spawns the beam and applies 15 capsule ticks over 1.5 s before flagging completion for
 * FixedUpdate. An armor and move-speed bundle is added during the state, and OnExit removes it,
 * stops the charge sounds and ends the coroutine.
 */
using EntityStates;
using RoR2;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{
    public class BlackKamehamehaSkill : CharacterModSkillState
    {
        /// <summary>
        /// Shown in the description only, formatted with no decimals.
        /// </summary>
        public const float BaseKiCost = 70;

        private string ChargeAnimationStateName = "Kamehameha_Skill_0";
        private string FireAnimationStateName = "Kamehameha_Skill_1";

        public const string SkillName = "Black Kamehameha";

        /// <summary>
        /// The beam cannot fire before this many seconds, even if the key is released.
        /// Non-authority instances leave the state after this time.
        /// </summary>
        private const float kamehamehaMinChargeTime = 0.75f;

        /// <summary>
        /// Charging ends once fixedAge reaches this many seconds. GetDisplayMaxDamage also uses it.
        /// </summary>
        private const float kamehamehaMaxChargeTime = 100f;

        /// <summary>
        /// The damage ticks span this duration: 1.5 / 15 = 0.1 s apart. It is also the beam effect
        /// duration, and the shake runs 0.1 s longer.
        /// </summary>
        private float kamehamehaDuration = 1.5f;

        public const float kamehamehaBaseDamageMult = 22f;

        /// <summary>
        /// Added per unit of charge multiplier above 1. At a multiplier of 2 the total is 22 + 10 ×
        /// 1 = 32.
        /// </summary>
        public const float kamehamehaDamageChargeAddMult = 10f;

        /// <summary>
        /// The total multiplier is split evenly over these ticks.
        /// </summary>
        public const int kamehamehaNumHits = 15;

        private float kamehamehaBaseRange = 100f;
        /// <summary>
        /// The capsule length is 100 + 48 × (chargeMult − 1), so a multiplier of 2 gives 148 units.
        /// </summary>
        private float kamehamehaRangePerCharge = 48f;

        private float kamehamehaBaseRadius = 1f;
        /// <summary>
        /// The visual radius is 1 + 0.25 × (chargeMult − 1). A multiplier of 2 gives 1.25, and the
        /// collision radius is then 1.25 × 1.7 = 2.125.
        /// </summary>
        private float kamehamehaRadiusChargeAdd = 0.25f;

        private float kamehamehaCoeff = 1f;

        /// <summary>
        /// Set once before the first damage tick and used as the knockback direction.
        /// </summary>
        protected Vector3 currentBeamDirection = Vector3.zero;

        /// <summary>
        /// Set to 1 on entry when Instant Transmission is owned and decremented on use, which
        /// allows one teleport per charge.
        /// </summary>
        private int m_canInstantTransmission = 0;

        public static string GetSkillDescription()
        {
            return
                CharacterMainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) + "\n" +
                    string.Format("Charge and unleash a godly Black Kamehameha, Dealing {0} over the course of the blast!" +
                    " \nConsume additional Ki and increase damage by {1} per second of charging!" +
                    "\n" + CharacterMainPlugin.ColorText("Ki consumption gradually increases the longer you charge!", CharacterMainPlugin.EXTRAINFO_HEX_COLOUR), CharacterMainPlugin.CreateDamageDescription(GetDisplayBaseDamage()), CharacterMainPlugin.CreateDamageDescription(BlackKamehamehaSkill.GetDisplayDamagePerCharge()))
;
        }

        /// <summary>
        /// The Ki drain per second passed to UpdateChargeMult is 28 + 38 × (chargeMult − 1) ×
        /// cooldownScale. At a multiplier of 2 with a cooldown scale of 1, that is 66 per second.
        /// </summary>
        public const float baseKiDrainPerSecond = 28f;
        public const float addKiDrainPerSecond = 38f;

        /// <summary>
        /// The same name is used to add the bundle on entry and to remove it in OnExit.
        /// </summary>
        public const string m_bsbName = "KamehamehaX10Bonus";
        /// <summary>
        /// A flat armor entry of 45 and a move-speed entry of −0.5 with the true flag go into the
        /// bundle.
        /// </summary>
        public const float m_baseArmorAdd = 45f;
        public const float m_multMovementSpeed = 0.5f;

        public static string GetDisplayBaseDamage()
        {
            return (BlackKamehamehaSkill.kamehamehaBaseDamageMult * baseDamageMult).ToString();
        }

        /// <summary>
        /// Applies the per-charge bonus for kamehamehaMaxChargeTime − 1 = 99 steps: (22 + 10 × 99)
        /// × baseDamageMult, or 1012 × baseDamageMult.
        /// </summary>
        public static string GetDisplayMaxDamage()
        {
            return (BlackKamehamehaSkill.kamehamehaBaseDamageMult * baseDamageMult
                + BlackKamehamehaSkill.kamehamehaDamageChargeAddMult * baseDamageMult * (kamehamehaMaxChargeTime - 1f)).ToString();
        }

        /// <summary>
        /// Reads GetChargeMult when called, so MainCoroutine captures the charge reached at firing.
        /// A multiplier of 1 gives the base 22.
        /// </summary>
        private float GetTotalKamehamehaDamageMult()
        {
            return BlackKamehamehaSkill.kamehamehaBaseDamageMult + BlackKamehamehaSkill.kamehamehaDamageChargeAddMult * (GetChargeMult() - 1f);
        }

        public static string GetDisplayDamagePerCharge()
        {
            return (BlackKamehamehaSkill.kamehamehaDamageChargeAddMult * baseDamageMult).ToString();
        }

        private Transform m_handRightBone;
        private Transform m_handLeftBone;

        private GameObject currentBeamFX;
        private GameObject currentChargeFX;

        private bool m_hasKamehamehaFired = false;
        private Coroutine m_mainCoroutine;

        private bool m_hasKamehamehaFinished = false;

        /// <summary>
        /// These IDs are kept so both charge sounds can be stopped by reference when firing and
        /// again in OnExit.
        /// </summary>
        private uint m_kamehamehaChargeSoundEventID;
        private uint m_kamehamehaChargeVoiceSoundEventID;

        private bool HasValidHandBones()
        {
            return m_handRightBone != null && m_handLeftBone != null;
        }

        /// <summary>
        /// The hand midpoint starts the damage capsule and positions the charge effect. It falls
        /// back to the world origin if a bone is missing.
        /// </summary>
        private Vector3 GetCentreHandsPosition()
        {
            if (HasValidHandBones())
            {
                return (m_handRightBone.transform.position + m_handLeftBone.transform.position) / 2;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// The 0.75 s minimum gates every other condition. After it, releasing the key, reaching
        /// 100 s, or Ki at or below 0 fires the beam.
        /// </summary>
        private bool CanFireKamehameha()
        {
            return fixedAge >= kamehamehaMinChargeTime && (!Input.GetKey(CharacterMainPlugin.Input_UniqueDownKey) || fixedAge >= kamehamehaMaxChargeTime || GetKiHandler().GetCurrentKi() <= 0);
        }

        private float GetKamehamehaRadius()
        {
            return kamehamehaBaseRadius + kamehamehaRadiusChargeAdd * (GetChargeMult() - 1f);
        }

        /// <summary>
        /// The hit capsule is 1.7 times the visual radius.
        /// </summary>
        private float GetKamehamehaRadiusForCollision()
        {
            return GetKamehamehaRadius() * 1.7f;
        }

        /// <summary>
        /// Only the authority starts the charge animation, the coroutine, the sounds and the bonus
        /// bundle, and checks for Instant Transmission. The charge effect is spawned on every
        /// instance so each can follow the hands locally.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            m_handRightBone = this.characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.RightHand);
            m_handLeftBone = this.characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.LeftHand);
            if (isAuthority)
            {
                PlayAnimationNetworked(ChargeAnimationStateName, 0f, 1);
                m_mainCoroutine = m_characterModelSwap.StartCoroutine(MainCoroutine());
                m_kamehamehaChargeSoundEventID = CharacterMainPlugin.PlaySoundEvent(characterBody.gameObject, Sounds.kamehamehax10_charge, 100);
                m_kamehamehaChargeVoiceSoundEventID = CharacterMainPlugin.PlayVoiceSoundEvent(characterBody.gameObject, Sounds.kamehameha_charge_voice, 100);

                BonusStatBundle bsb = new BonusStatBundle(m_bsbName);
                bsb.AddBonusStat("armor", false, m_baseArmorAdd);
                bsb.AddBonusStat("moveSpeed", true, -m_multMovementSpeed);
                GetBonusStatHandler().AddBonusStatBundle(bsb);

                if (HasSkill("Instant Transmission"))
                {
                    m_canInstantTransmission = 1;
                }

                m_allowHover = true;
            }
            currentChargeFX = CharacterMainPlugin.SpawnFX(Assets.BlackKamehamehaChargeFX, Vector3.zero, Quaternion.identity, -1f);
        }

        /// <summary>
        /// Every instance keeps the charge effect at the hands. The authority charges, aims and may
        /// fire or teleport. After firing it pins the body each frame with gravity off and zero
        /// velocity.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (currentChargeFX && HasValidHandBones())
            {
                currentChargeFX.transform.position = GetCentreHandsPosition();
            }
            if (isAuthority)
            {
                if (!m_hasKamehamehaFired)
                {
                    // cooldownScale from the activating slot scales only the added drain, not the
                    // base 28.
                    float kiDrain = baseKiDrainPerSecond + addKiDrainPerSecond * (GetChargeMult() - 1) * activatorSkillSlot.cooldownScale;
                    UpdateChargeMult(kiDrain, kamehamehaMinChargeTime);
                    characterDirection.moveVector = GetAimRayDirectionXZ();
                    StartAimMode(2f, true);
                    // Movement stays enabled while charging, and ResetMainStateMovement runs just
                    // before firing.
                    ProcessMainStateMovement(true);
                    if (CanFireKamehameha())
                    {
                        ResetMainStateMovement();
                        FireKamehameha();
                    }
                    else if (m_canInstantTransmission > 0 && inputBank.skill3.justPressed && (GetKiHandler().GetCurrentKi() >= InstantTransmissionSkill.BaseKiCost) )
                    {
                        // Instant Transmission needs the counter above 0, a fresh skill3 press and
                        // at least InstantTransmissionSkill.BaseKiCost Ki.
                        RaycastHit raycastHit;
                        Vector3 teleportPosition = Vector3.zero;
                        bool raycastSuccess = false;
                        // Raycasts 50 units along the aim against the world layer. On a miss, the
                        // position stays zero and the success flag stays false for DoTeleport.
                        if (Physics.Raycast(GetAimRay().origin, GetAimRayDirection(), out raycastHit, 50f, LayerIndex.world.mask))
                        {
                            teleportPosition = raycastHit.point;
                            raycastSuccess = true;
                        }
                        this.DoTeleport(GetAimRayDirection(), teleportPosition, raycastSuccess);
                        // Uses Unity's Invoke to call RemoveHideBodyCounter by name after 0.1 s.
                        m_characterModelSwap.Invoke("RemoveHideBodyCounter", 0.1f);
                        m_canInstantTransmission--;
                        // The cost is subtracted only after the teleport has run.
                        GetKiHandler().AddCurrentKi(-InstantTransmissionSkill.BaseKiCost);
                    }
                }
                else
                {
                    characterMotor.useGravity = false;
                    characterMotor.velocity = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// On the authority, completion resets the upper layer to idle before leaving.
        /// Non-authority instances leave on their own once past 0.75 s.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (m_hasKamehamehaFinished && isAuthority)
            {
                PlayAnimationNetworked(IdleUpperAnimationStateName, 0f, 1);

                outer.SetNextStateToMain();
            }
            else if(!isAuthority && fixedAge > kamehamehaMinChargeTime)
            {
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// Waits 0.15 s after firing, then samples charge, radius and endpoints once, so later
        /// aiming does not move the damage capsule.
        /// </summary>
        private IEnumerator MainCoroutine()
        {
            yield return new WaitUntil(() => m_hasKamehamehaFired);
            
            yield return new WaitForSeconds(0.15f);

            SpawnKamehamehaFX();

            float totalDamageMultToUse = GetTotalKamehamehaDamageMult();
            // At a multiplier of 2: 32 / 15 ≈ 2.133 × damageStat per tick per enemy.
            float finalPerHitDamageMult = totalDamageMultToUse / kamehamehaNumHits;

            Vector3 finalStartPosition = GetCentreHandsPosition();
            Vector3 finalEndPosition = GetCentreHandsPosition() + (GetAimRayDirection() * kamehamehaBaseRange) + (GetAimRayDirection() * (kamehamehaRangePerCharge * (GetChargeMult() - 1f)));
            currentBeamDirection = (finalEndPosition - finalStartPosition).normalized;

            // The capsule is re-queried every tick, and ColliderDamage deduplicates only within
            // one call, so an enemy inside for the whole beam takes all 15 ticks.
            for (int hitNum = 0; hitNum < kamehamehaNumHits; hitNum++)
            {
                Collider[] enemies = CollectEnemies(GetKamehamehaRadiusForCollision(), finalStartPosition, finalEndPosition);

                // Do Damage...
                ColliderDamage(enemies, finalPerHitDamageMult, kamehamehaCoeff);

                yield return new WaitForSeconds(kamehamehaDuration / kamehamehaNumHits);
            }

            // Stops emission and lets the existing particles play out.
            if (currentBeamFX)
            {
                ParticleSystem[] currentBeamFXparticleSystems = currentBeamFX.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem beamParticleSystem in currentBeamFXparticleSystems)
                {
                    beamParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }

            }

            m_hasKamehamehaFinished = true;
        }

        /// <summary>
        /// Matches with Contains, so any child whose name includes "Line" or "Head" is scaled. Head
        /// moves by startSpeed × (scaleVal − 1) × 2 along local Z.
        /// </summary>
        private void ScaleKamehamehaFXDistance(float scaleVal)
        {
            if (this.currentBeamFX != null)
            {
                ParticleSystem[] currentBeamFXparticleSystems = currentBeamFX.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem beamParticleSystem in currentBeamFXparticleSystems)
                {
                    ParticleSystem.MainModule main = beamParticleSystem.main;
                    ParticleSystem.ShapeModule shape = beamParticleSystem.shape;

                    if (beamParticleSystem.name.Contains("Line"))
                    {
                        main.startSpeed = main.startSpeed.constant * scaleVal;
                        continue;
                    }
                    else if (beamParticleSystem.name.Contains("Head"))
                    {
                        // Split range up over first 2 charges
                        shape.position += new Vector3(0, 0, main.startSpeed.constant * ((scaleVal - 1) * 2));
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Anchored at the left hand and spawned only through local SpawnFX, with no networked
        /// spawn.
        /// </summary>
        private void SpawnKamehamehaFX()
        {
            // The forward offset is 0.6 × (0.5 + 0.5 × chargeMult): 0.6 at a multiplier of 1 and
            // 1.2 at 3.
            Vector3 beamPosition = (m_handLeftBone.transform.position + GetAimRayDirection() * 0.6f
                * (0.5f + (0.5f * GetChargeMult())) );

            Quaternion beamRotation = Quaternion.LookRotation(GetAimRayDirection(), Vector3.up) * Quaternion.Euler(-2.5f, 0, 0);

            float kamehamehaRadius = GetKamehamehaRadius();

            currentBeamFX = CharacterMainPlugin.SpawnFX(Assets.BlackKamehamehaFX, beamPosition, beamRotation, kamehamehaDuration);

            if (currentBeamFX)
            {
                ParticleSystem[] currentBeamFXparticleSystems = currentBeamFX.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem beamParticleSystem in currentBeamFXparticleSystems)
                {
                    ParticleSystem.MainModule main = beamParticleSystem.main;

                    // The start size grows with the charged radius, so 1.25 gives 25% larger
                    // particles.
                    main.startSize = main.startSize.constant * kamehamehaRadius;
                }
            }

            ScaleKamehamehaFXDistance(GetChargeMult());
        }

        /// <summary>
        /// Sets the fired flag first, so the coroutine resumes and Update no longer calls this
        /// method.
        /// </summary>
        private void FireKamehameha()
        {
            m_hasKamehamehaFired = true;
            PlayAnimationNetworked(IdleAnimationStateName, 0f, 0);
            // The chest looks 10 units ahead of the body along the aim.
            m_characterModelSwap.SetChestTargetLookAt(transform.position + GetAimRayDirection() * 10f);
            DestroyCurrentChargeFX();
            PlayAnimationNetworked(FireAnimationStateName, 0f, 1);
            // Stop Charge Sound
            CharacterMainPlugin.StopSoundEvent(ref m_kamehamehaChargeSoundEventID);
            CharacterMainPlugin.StopSoundEvent(ref m_kamehamehaChargeVoiceSoundEventID);

            CharacterMainPlugin.PlaySoundEvent(characterBody.gameObject, Sounds.kamehamehax10_fire, 100);
            CharacterMainPlugin.PlayVoiceSoundEvent(characterBody.gameObject, Sounds.kamehameha_fire_voice, 100);
            Wave centerWave = new Wave()
            {
                amplitude = Mathf.Min(0.1f + (0.1f * GetChargeMult()), 2f),
                frequency = 50f,
                cycleOffset = 0f
            };
            ShakeEmitter.CreateSimpleShakeEmitter(base.transform.position, centerWave, kamehamehaDuration + 0.1f, 200f, false);
        }

        /// <summary>
        /// The capsule uses the entityPrecise layer, so results can include the caster's own
        /// hurtboxes.
        /// </summary>
        private Collider[] CollectEnemies(float radius, Vector3 positionStart, Vector3 positionEnd)
        {
            return Physics.OverlapCapsule(positionStart, positionEnd, radius, LayerIndex.entityPrecise.mask);
        }

        /// <summary>
        /// Filters out the caster's own health component and allies, and damages each HurtBoxGroup
        /// at most once per call. It returns true if any enemy group was hit.
        /// </summary>
        private bool ColliderDamage(Collider[] colliders, float damageMulti, float coeff)
        {
            var collidersWithHurtBox = colliders.Where(x => x.GetComponent<HurtBox>() != null);
            List<HurtBoxGroup> damagedHurtBoxGroups = new List<HurtBoxGroup>();
            foreach (Collider collider in collidersWithHurtBox)
            {
                HurtBox candidateHurtBox = collider.GetComponentInChildren<HurtBox>();
                if (candidateHurtBox != null && candidateHurtBox.healthComponent != this.healthComponent)
                {
                    // Stops multiple colliders from same target to be damaged
                    if (damagedHurtBoxGroups.Where(x => x == candidateHurtBox.hurtBoxGroup).Count() <= 0)
                    {
                        Vector3 clostestPoint = candidateHurtBox.collider.ClosestPoint(base.transform.position);
                        // Allies are skipped without being recorded.
                        if (candidateHurtBox.teamIndex != this.teamComponent.teamIndex)
                        {
                            damagedHurtBoxGroups.Add(candidateHurtBox.hurtBoxGroup);
                            DamageInfo hitDamageInfo = new DamageInfo()
                            {
                                damage = damageStat * damageMulti,
                                attacker = base.gameObject,
                                procCoefficient = coeff,
                                position = candidateHurtBox.transform.position,
                                crit = RollCrit(),
                                damageType = DamageType.Stun1s
                            };

                            float force = 500f;
                            hitDamageInfo.force = currentBeamDirection * force;

                            CharacterMainPlugin.ServerDamageContainer sdc = new CharacterMainPlugin.ServerDamageContainer(hitDamageInfo, candidateHurtBox.healthComponent.gameObject);
                            // Damage is routed through NetRequestDoDamage with the target's health
                            // object rather than applied here.
                            CharacterMainPlugin.NetRequestDoDamage.Invoke(sdc);
                            CharacterMainPlugin.SpawnFX(Assets.HitFX, clostestPoint, Quaternion.identity, 1);
                        }
                    }
                }
            }
            if(damagedHurtBoxGroups == null)
            {
                return false;
            }
            return damagedHurtBoxGroups.Count() > 0;
        }

        /// <summary>
        /// Clears the field after destroying the effect, so both FireKamehameha and OnExit can call
        /// this.
        /// </summary>
        private void DestroyCurrentChargeFX()
        {
            if (this.currentChargeFX)
            {
                Destroy(this.currentChargeFX);
            }
            currentChargeFX = null;
        }

        private void DestroyCurrentBeamFX()
        {
            if (this.currentBeamFX)
            {
                Destroy(this.currentBeamFX);
            }
            currentBeamFX = null;
        }

        /// <summary>
        /// Stops the charge sounds on every instance, in case the state ends before firing. The
        /// authority also stops the coroutine it started, restores gravity, removes the m_bsbName
        /// bundle and resets movement and the chest target.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            CharacterMainPlugin.StopSoundEvent(ref m_kamehamehaChargeSoundEventID);
            CharacterMainPlugin.StopSoundEvent(ref m_kamehamehaChargeVoiceSoundEventID);
            
            DestroyCurrentChargeFX();
            m_hasKamehamehaFired = false;
            m_hasKamehamehaFinished = false;
            if (isAuthority)
            {
                m_characterModelSwap.StopCoroutine(m_mainCoroutine);
                characterMotor.useGravity = true;
                GetBonusStatHandler().RemoveBonusStatBundle(m_bsbName);

                ResetMainStateMovement();
                m_characterModelSwap.SetChestTargetLookAt(Vector3.zero);
            }
        }
        /// <summary>
        /// Returns Vehicle as the minimum priority needed to interrupt this state.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }
    }
}
