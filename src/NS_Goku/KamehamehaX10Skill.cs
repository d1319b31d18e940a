/*
 * Runs a charged beam skill state. While charging, the authoritative instance drains Ki at a rate
 * that grows with charge, aims toward the camera, allows limited movement and may make one Instant
 * Transmission teleport. On release, at the charge cap or at zero Ki, FireKamehameha sets a flag
 * that a coroutine waits on. The coroutine then spawns a beam effect scaled by charge and sweeps a
 * fixed capsule for a number of evenly spaced hits. When the hits finish, it marks the beam done
 * so FixedUpdate can return to main. The charge effect follows the hands on every instance, while
 * remote instances simply leave after the minimum charge time.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using RoR2.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static NS_Goku.CharacterMainPlugin;

namespace NS_Goku
{
    public class KamehamehaX10Skill : CharacterModSkillState
    {
        // characterstate
        
        public const string SkillName = "Kamehameha x10";

        /// <summary>
        /// Ki drain per second at charge multiplier 1. The additional rate grows with each extra
        /// point of charge.
        /// </summary>
        public const float baseKiDrainPerSecond = 25f;
        public const float addKiDrainPerSecond = 40f;

        /// <summary>
        /// Name of the armor and move-speed bundle added on entering and removed by the same name
        /// on exit.
        /// </summary>
        public const string m_bsbName = "KamehamehaX10Bonus";
        public const float m_baseArmorAdd = 45f;
        /// <summary>
        /// Passed as a negative multiplier, so movement speed is reduced while this state is
        /// active.
        /// </summary>
        public const float m_multMovementSpeed = 0.5f;

        public const float BaseKiCost = 60;

        private const float kamehamehaMinChargeTime = 0.75f; 
        /// <summary>
        /// Elapsed charge time, in seconds, at which the beam fires even if the key is still held.
        /// GetDisplayMaxDamage also uses it as a charge value.
        /// </summary>
        private const float kamehamehaMaxChargeTime = 100f; 
        public const float kamehamehaBaseDamageMult = 18f;
        public const float kamehamehaDamageChargeAddMult = 14f;

        /// <summary>
        /// Total damage is split evenly across this many capsule sweeps.
        /// </summary>
        public const int kamehamehaNumHits = 15;

        public static string GetSkillDescription()
        {
            return CharacterMainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) + "\n"
               + "Charge and unleash a powerful Kamehameha x10, Dealing " + CharacterMainPlugin.CreateDamageDescription(GetDisplayBaseDamage()) 
               + " over the course of the blast! \nConsume additional Ki and increase damage by " + CharacterMainPlugin.CreateDamageDescription(GetDisplayDamagePerCharge()) + " per second of charging!\n" 
               + CharacterMainPlugin.ColorText("Ki consumption gradually increases the longer you charge!", CharacterMainPlugin.EXTRAINFO_HEX_COLOUR);
        }

        public static string GetDisplayBaseDamage()
        {
            return (kamehamehaBaseDamageMult * baseDamageMult).ToString();
        }

        public static string GetDisplayMaxDamage()
        {
            // Plugs the max charge time in as the charge multiplier: 18 + 14 × 99 = 1404, before
            // baseDamageMult.
            float value = kamehamehaBaseDamageMult + (kamehamehaDamageChargeAddMult * (kamehamehaMaxChargeTime - 1f)); 
            return (value * baseDamageMult).ToString();
        }

        float GetTotalKamehamehaDamageMult()
        {
            // Total damage rises 14 per point of charge above 1. For example, a charge of 3 gives
            // 18 + 14 × 2 = 46.
            return kamehamehaBaseDamageMult + (kamehamehaDamageChargeAddMult * (GetChargeMult() - 1f) );
        }

        public static string GetDisplayDamagePerCharge()
        {
            return (kamehamehaDamageChargeAddMult * baseDamageMult).ToString();
        }

        private string ChargeAnimationStateName = "Kamehameha_Skill_0";
        private string FireAnimationStateName = "Kamehameha_Skill_1";

        private Transform m_handRightBone; 
        private Transform m_handLeftBone;
        private GameObject currentBeamFX;
        private GameObject currentChargeFX;
        private bool m_hasKamehamehaFired;
        private Coroutine m_mainCoroutine;
        private bool m_hasKamehamehaFinished;

        /// <summary>
        /// Time over which all the hits are spread, and the lifetime given to the beam effect.
        /// </summary>
        private float kamehamehaDuration = 1.5f;

        private float kamehamehaBaseRange = 100f;
        /// <summary>
        /// Beam length grows by this much per point of charge above 1. For example, a charge of 3
        /// gives 100 + 48 × 2 = 196.
        /// </summary>
        private float kamehamehaRangePerCharge = 48f;

        private float kamehamehaBaseRadius = 1.3f;
        private float kamehamehaRadiusChargeAdd = 0.38f;
        private float kamehamehaCoeff = 1f;

        /// <summary>
        /// Number of teleports still allowed during this charge. It is set to 1 only if the
        /// character has Instant Transmission.
        /// </summary>
        private int m_canInstantTransmission = 0; 

        private bool HasValidHandBones()
        {
            return m_handRightBone != null && m_handLeftBone != null;
        }
        private Vector3 GetCentreHandsPosition()
        {
            if (HasValidHandBones())
            {
                return (m_handRightBone.transform.position + m_handLeftBone.transform.position) / 2f;
            }
            // Falls back to the world origin when either hand bone is missing.
            return Vector3.zero;
        }
        private bool CanFireKamehameha()
        {
            // Firing needs at least the minimum charge time. After that, releasing the key,
            // reaching the max charge time or running out of Ki each trigger it.
            if(fixedAge >= kamehamehaMinChargeTime 
                && (!Input.GetKey(CharacterMainPlugin.Input_UniqueDownKey) 
                || fixedAge >= kamehamehaMaxChargeTime
                || GetKiHandler().GetCurrentKi() <= 0f) )
            {
                return true; 
            }

            return false; 
        }

        float GetKamehamehaRadius()
        {
            // At a charge of 3 the visual radius is 1.3 + 0.38 × 2 = 2.06.
            return kamehamehaBaseRadius + kamehamehaRadiusChargeAdd * (GetChargeMult() - 1f);
        }

        float GetKamehamehaRadiusForCollision()
        {
            return GetKamehamehaRadius() * 1.7f; // slightly larger so it's better to see where u are aiming, esp with powerup 
        }

        /// <summary>
        /// Handles of the looping charge sound and voice, so FireKamehameha or OnExit can stop
        /// them.
        /// </summary>
        private uint m_kamehamehaChargeSoundEventID;
        private uint m_kamehamehaChargeVoiceSoundEventID;
            
        public override void OnEnter()
        {
            base.OnEnter();

            // Hand bones are looked up on every instance because the charge effect follows them
            // everywhere.
            m_handRightBone = characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.RightHand);
            m_handLeftBone = characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.LeftHand);
            if (isAuthority)
            {
                PlayAnimationNetworked(ChargeAnimationStateName, 0f, 1);

                // Runs on the model-swap component, so OnExit must stop it explicitly through the
                // same component.
                m_mainCoroutine = m_characterModelSwap.StartCoroutine(MainCoroutine()); 

                m_kamehamehaChargeSoundEventID = CharacterMainPlugin.PlaySoundEvent(characterBody.gameObject, Sounds.kamehamehax10_charge);
                m_kamehamehaChargeVoiceSoundEventID = CharacterMainPlugin.PlayVoiceSoundEvent(characterBody.gameObject, Sounds.kamehameha_charge_voice);

                BonusStatBundle bonusStatBundle = new BonusStatBundle(m_bsbName);
                bonusStatBundle.AddBonusStat("armor", false, m_baseArmorAdd);
                bonusStatBundle.AddBonusStat("moveSpeed", true, -m_multMovementSpeed);
                GetBonusStatHandler().AddBonusStatBundle(bonusStatBundle);

                // The teleport allowance is decided once, at entry.
                if (HasSkill("Instant Transmission"))
                {
                    m_canInstantTransmission = 1;
                }

                // Not read in this class.
                m_allowHover = true; 
            }

            // charge fx on both client and server 
            currentChargeFX = SpawnFX(Assets.KamehamehaX10ChargeFX, Vector3.zero, Quaternion.identity, -1f);
        }

        public override void Update()
        {
            base.Update();

            if(currentChargeFX && HasValidHandBones())
            {
                currentChargeFX.transform.position = GetCentreHandsPosition(); 
            }
            
            if (isAuthority)
            {
                if (!m_hasKamehamehaFired)
                {
                    // Because of operator precedence, cooldownScale scales only the added part. At
                    // a charge of 2 with scale 1 this gives 25 + 40 = 65 Ki per second.
                    float kiCost = baseKiDrainPerSecond + addKiDrainPerSecond * (GetChargeMult() - 1f) * activatorSkillSlot.cooldownScale;
                    UpdateChargeMult(kiCost, kamehamehaMinChargeTime); // adds more charge over time

                    // Keeps the body facing the horizontal aim direction while charging.
                    characterDirection.moveVector = GetAimRayDirectionXZ(); 
                    StartAimMode(2f, true);

                    ProcessMainStateMovement(true); // character can move around a bit

                    if (CanFireKamehameha())
                    {
                        // Movement is reset before firing so the character stops as the beam
                        // starts.
                        ResetMainStateMovement();
                        FireKamehameha();
                    }
                    else if(m_canInstantTransmission > 0
                        && inputBank.skill3.justPressed
                        && GetKiHandler().GetCurrentKi() >= InstantTransmissionSkill.BaseKiCost)
                    {
                        Vector3 point = Vector3.zero;
                        bool hit = false;
                        // Aims up to 50 units along the aim ray against world geometry. On a miss,
                        // the point stays at the origin and hit is false.
                        if(Physics.Raycast(GetAimRay().origin, GetAimRayDirection(), out var raycastHit, 50f, LayerIndex.world.mask))
                        {
                            point = raycastHit.point;
                            hit = true;
                        }

                        DoTeleport(GetAimRayDirection(), point, hit);

                        // Schedules one hide count to be removed shortly after the teleport, so
                        // the body reappears.
                        m_characterModelSwap.Invoke("RemoveHideBodyCounter", 0.1f);

                        m_canInstantTransmission--;
                        // The teleport's Ki cost is paid here, and the condition above already
                        // required that much Ki.
                        GetKiHandler().AddCurrentKi(-InstantTransmissionSkill.BaseKiCost);
                    }
                }
                else
                {
                    // freeze after finishing the kamehameno 
                    characterMotor.useGravity = false; 
                    characterMotor.velocity = Vector3.zero;
                }
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // m_hasKamehamehaFinished is set only by the coroutine, which runs only on authority.
            if(m_hasKamehamehaFinished && isAuthority)
            {
                // crossfade back to normal 
                PlayAnimationNetworked(IdleUpperAnimationStateName, 0f, 1);

                outer.SetNextStateToMain();
            }
            else if(!isAuthority && fixedAge > kamehamehaMinChargeTime)
            {
                // Remote copies do not follow the coroutine, so they leave once the minimum charge
                // time has passed.
                outer.SetNextStateToMain();
            }
        }
        
        
        IEnumerator MainCoroutine()
        {
            // wait for the kamehameha to fire 
            yield return new WaitUntil(() => m_hasKamehamehaFired); 

            yield return new WaitForSeconds(0.15f);
            SpawnKamehamehaFX();

            // stop fx after a delay 
            // + deal damage evenly over time, with initial delay before doing damage 

            float totalDamageMult = GetTotalKamehamehaDamageMult(); 
            float finalPerHitDamageMult = totalDamageMult / kamehamehaNumHits;

            // The capsule ends are fixed here from the hands and aim at this moment, so later
            // aiming does not move the damage area.
            Vector3 finalStartPosition = GetCentreHandsPosition();
            Vector3 finalEndPosition = GetCentreHandsPosition() + GetAimRayDirection() * kamehamehaBaseRange + GetAimRayDirection() * (kamehamehaRangePerCharge * (GetChargeMult() - 1f));
            // Stored for ColliderDamage, which uses it as the knockback direction.
            currentBeamDirection = (finalEndPosition - finalStartPosition).normalized;

            for (int i = 0; i < kamehamehaNumHits; i++)
            {
                // Uses 1.7 times the visual radius. At a charge of 3 that is 2.06 × 1.7 ≈ 3.5.
                Collider[] enemiesHit = CollectEnemies(GetKamehamehaRadiusForCollision(), finalStartPosition, finalEndPosition);

                // At a charge of 3, each sweep deals 46 / 15 ≈ 3.07 times the damage stat.
                ColliderDamage(enemiesHit, finalPerHitDamageMult, kamehamehaCoeff); 
                
                // Sweeps are 1.5 / 15 = 0.1s apart, so the last one lands about 1.4s after the
                // first.
                yield return new WaitForSeconds(kamehamehaDuration / kamehamehaNumHits); 
            }

            if (currentBeamFX)
            {
                ParticleSystem[] pList = currentBeamFX.GetComponentsInChildren<ParticleSystem>();

                foreach (ParticleSystem particleSystem in pList)
                {
                    // Stops emitting but leaves live particles to fade. The object itself expires
                    // by its spawn duration.
                    particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
            }

            // Signals FixedUpdate to restore the upper-body animation and return to main.
            m_hasKamehamehaFinished = true; 
        }

        void ScaleKamehamehaFXDistance(float scaleVal)
        {
            // change the beam system specifically for beam 
            if (currentBeamFX != null)
            {
                ParticleSystem[] pList = currentBeamFX.GetComponentsInChildren<ParticleSystem>();

                foreach (ParticleSystem particleSystem in pList)
                {
                    // The main and shape modules are handles that write straight to the particle
                    // system, so assigning their fields changes the effect in place.
                    var main = particleSystem.main;
                    var shape = particleSystem.shape;
                    if (particleSystem.name == "Line")
                    {
                        // The "Line" system's start speed is multiplied by the charge, which
                        // lengthens the drawn beam.
                        main.startSpeed = (main.startSpeed.constant * scaleVal);
                        continue;
                    }
                    else if (particleSystem.name == "Head")
                    {
                        // The "Head" system is pushed forward along local z by its own start speed
                        // × 2 × (charge − 1), so it tracks the longer line.
                        shape.position = shape.position + new Vector3(0, 0, main.startSpeed.constant * ((scaleVal - 1f) * 2));
                        continue;
                    }
                }
            }
        }
        void SpawnKamehamehaFX()
        {
            // Spawns ahead of the left hand, at a distance of 0.6 × (0.5 + 0.5 × charge). That is
            // 0.6 at charge 1 and 1.2 at charge 3.
            Vector3 pos = m_handLeftBone.transform.position + (GetAimRayDirection() * 0.6f * (0.5f + (0.5f * GetChargeMult())));
            // Faces the aim direction, then pitches the beam by -2.5 degrees about its local x
            // axis.
            Quaternion rot = Quaternion.LookRotation(GetAimRayDirection(), Vector3.up) * Quaternion.Euler(-2.5f, 0, 0);

            float radius = GetKamehamehaRadius(); 

            currentBeamFX = SpawnFX(Assets.KamehamehaX10FX, pos, rot, kamehamehaDuration);

            if (currentBeamFX)
            {
                ParticleSystem[] pList = currentBeamFX.GetComponentsInChildren<ParticleSystem>();

                foreach (ParticleSystem particleSystem in pList)
                {
                    var main = particleSystem.main;

                    // Every particle system's start size is scaled by the visual radius before the
                    // distance scaling below.
                    main.startSize = main.startSize.constant * radius;
                }
            }

            ScaleKamehamehaFXDistance(GetChargeMult());
        }

        void FireKamehameha()
        {
            // Setting this flag releases the waiting coroutine and switches Update into its frozen
            // branch.
            m_hasKamehamehaFired = true;
            PlayAnimationNetworked(IdleAnimationStateName, 0f, 0);

            // The chest aim target is set 10 units along the aim ray and cleared again in OnExit.
            m_characterModelSwap.SetChestTargetLookAt(transform.position + GetAimRayDirection() * 10f);

            DestroyCurrentChargeFX(); 
            PlayAnimationNetworked(FireAnimationStateName, 0f, 1);

            // stop sounds 
            CharacterMainPlugin.StopSoundEvent(ref m_kamehamehaChargeSoundEventID);
            CharacterMainPlugin.StopSoundEvent(ref m_kamehamehaChargeVoiceSoundEventID);
            // play firing sound 
            CharacterMainPlugin.PlaySoundEvent(characterBody.gameObject, Sounds.kamehamehax10_fire);
            CharacterMainPlugin.PlayVoiceSoundEvent(characterBody.gameObject, Sounds.kamehameha_fire_voice); 

            // shake SCREEN AAAAAAAAAAAAAAAAAAAAAAAAAAAAAa
            Wave wave = new Wave
            {
                amplitude = Mathf.Min(0.1f + 0.1f * GetChargeMult(), 2f),
                frequency = 50f,
                cycleOffset = 0f
            };
            ShakeEmitter.CreateSimpleShakeEmitter(transform.position, wave, kamehamehaDuration + 0.1f, 200f, false);
        }
        /// <summary>
        /// Stays zero until the coroutine sets it after firing.
        /// </summary>
        protected Vector3 currentBeamDirection = Vector3.zero; 

        Collider[] CollectEnemies(float radius, Vector3 positionStart, Vector3 positionEnd)
        {
            // Returns raw colliders on the precise entity layer inside the capsule. ColliderDamage
            // does the filtering.
            return Physics.OverlapCapsule(positionStart, positionEnd, radius, LayerIndex.entityPrecise.mask);
        }
        
        bool ColliderDamage(Collider[] colliders, float damageMulti, float coeff)
        {
            // Keeps colliders that carry a HurtBox. Within one call, each HurtBoxGroup is hit
            // once, and the caster and same-team bodies are skipped.
            var collidersWithHurtBox = from x in colliders where x.GetComponent<HurtBox>() select x;
            List<HurtBoxGroup> hitGroups = new List<HurtBoxGroup>();
            foreach (Collider collider in collidersWithHurtBox)
            {
                var hurtBox = collider.GetComponentInChildren<HurtBox>();
                if (hurtBox == null || hurtBox.healthComponent == healthComponent)
                {
                    continue;
                }
                var sameGroupHits = from x in hitGroups where x == hurtBox.hurtBoxGroup select x;
                if (sameGroupHits.Count() <= 0 && hurtBox.teamIndex != teamComponent.teamIndex)
                {
                    hitGroups.Add(hurtBox.hurtBoxGroup);
                    DamageInfo damageInfo = new DamageInfo();
                    damageInfo.damage = damageStat * damageMulti;
                    damageInfo.attacker = gameObject;
                    damageInfo.procCoefficient = coeff;
                    damageInfo.position = hurtBox.transform.position;
                    damageInfo.crit = RollCrit();
                    damageInfo.damageType = DamageType.Stun1s;
                    float force = 500f; //i hate force :)
                    // Every target is pushed along the beam direction rather than away from the
                    // caster.
                    damageInfo.force = currentBeamDirection * force;
                    ServerDamageContainer serverDamageContainer = new ServerDamageContainer(damageInfo, hurtBox.healthComponent.gameObject);
                    NetRequestDoDamage.Invoke(serverDamageContainer, null);

                    Vector3 closestPoint = hurtBox.collider.ClosestPoint(transform.position);
                    SpawnFX(Assets.HitFX, closestPoint, Quaternion.identity, FXDuration / 2);

                }
            }

            // Reports whether at least one hurtbox group was damaged in this sweep.
            if (hitGroups == null)
            {
                return false;
            }
            return hitGroups.Count() > 0;
        }

        void DestroyCurrentChargeFX()
        {
            if (currentChargeFX)
            {
                Destroy(currentChargeFX);
            }
            currentChargeFX = null;
        }

        /// <summary>
        /// Destroys the beam object if it exists and clears the reference.
        /// </summary>
        void DestroyCurrentBeamFX()
        {
            if (currentBeamFX)
            {
                Destroy(currentBeamFX);
            }
            currentBeamFX = null;
        }

        public override void OnExit()
        {
            base.OnExit();

            // Stops the charge sounds and removes the charge effect on every exit path, including
            // an interrupt before firing.
            CharacterMainPlugin.StopSoundEvent(ref m_kamehamehaChargeSoundEventID);
            CharacterMainPlugin.StopSoundEvent(ref m_kamehamehaChargeVoiceSoundEventID);
            DestroyCurrentChargeFX();

            m_hasKamehamehaFired = false;
            m_hasKamehamehaFinished = false;

            if (isAuthority)
            {
                // Stops the damage coroutine so an interrupted beam deals no further hits.
                m_characterModelSwap.StopCoroutine(m_mainCoroutine);
                characterMotor.useGravity = true; 
                // Removes the armor and move-speed bundle that OnEnter added under the same name.
                GetBonusStatHandler().RemoveBonusStatBundle(m_bsbName);

                ResetMainStateMovement();

                m_characterModelSwap.SetChestTargetLookAt(Vector3.zero);
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Tells the state machine how strong an interrupt must be to end this state early.
            return InterruptPriority.Vehicle;
        }
    }
}
