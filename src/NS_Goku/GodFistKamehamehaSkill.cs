/*
 * Runs a two-phase super attack as an entity state: a six-second charge, then a beam fired from
 * between the character's hands, then an airborne dash that strikes nearby enemies. OnEnter sets
 * up stat bonuses, the camera, sounds and a coroutine hosted on the model-swap component. Update
 * moves through the phases by comparing fixedAge with fixed times, and the coroutine deals the
 * beam damage in timed ticks once the fire flag is set. Most gameplay work runs only on the
 * authority; other peers show the charge effect and leave the state after the charge time. OnExit
 * undoes the gravity, layer, camera, animation and stat changes.
 */
using System;
using System.Collections;
using EntityStates;
using RoR2;
using UnityEngine;
using static NS_Goku.CharacterMainPlugin;
using System.Linq;
using System.Collections.Generic;

namespace NS_Goku
{
    public class GodFistKamehamehaSkill : CharacterModSkillState
    {
        public static string SkillName = "God Fist Kamehameha";

        /// <summary>
        /// Seconds of fixedAge before the beam may fire. It also sets the charge shake length, and
        /// it is the point where non-authority peers leave the state.
        /// </summary>
        private const float minChargeTime = 6f;

        /// <summary>
        /// Beam lifetime in seconds. It is split evenly over the damage ticks, so 4.2 / 60 = 0.07 s
        /// between ticks, and it is also the beam effect's lifetime.
        /// </summary>
        private const float kamehamehaDuration = 4.2f;

        ///<summary> get this value through GetDisplayKamehamehaBaseDamage() </summary>
        public const float kamehamehaBaseDamageMult = 40f;
        /// <summary>
        /// Number of beam damage ticks. The beam multiplier is divided by this, so the total beam
        /// damage stays the same if the count changes.
        /// </summary>
        public const int kamehamehaNumHits = 60;

        private string ChargeAnimationStateName = "Kamehameha_Skill_0";
        private string FireAnimationStateName = "Kamehameha_Skill_1";
        private string GodFistAnimationStateName = "DragonFist_Skill_0";

        /// <summary>
        /// Length of the beam's damage capsule, measured from the hands along the aim direction.
        /// </summary>
        private float kamehamehaBaseRange = 150f;
        /// <summary>
        /// Base beam radius. It scales the beam particles' start size and, multiplied by 1.7, sets
        /// the collision radius for both the beam and the dash.
        /// </summary>
        private float kamehamehaBaseRadius = 5.5f;
        private float kamehamehaCoeff = 1f;

        /// <summary>
        /// Key used both to add the stat bundle in OnEnter and to remove it by name in OnExit, so
        /// the two must match.
        /// </summary>
        public const string m_bsbName = "GodFistKamehamehaBonus";
        public const float m_baseArmorAdd = 200f;
        /// <summary>
        /// Applied as a negative multiplicative moveSpeed bonus, so it cuts speed by this fraction
        /// while the state lasts.
        /// </summary>
        public const float m_multMovementSpeed = 0.5f;

		/// <summary>
		/// Set once when the beam starts. Each beam hit uses it as the knockback direction.
		/// </summary>
		protected Vector3 currentBeamDirection = Vector3.zero;

        public const float BaseKiCost = 300f;

        /// <summary>
        /// Resolved from the humanoid animator in OnEnter. They stay null if the rig has no such
        /// bones.
        /// </summary>
        Transform m_handRightBone = null;
        Transform m_handLeftBone = null;

        private GameObject currentBeamFX;
        private GameObject currentChargeFX;

        /// <summary>
        /// Switches Update from the charging branch to the fired branch. The coroutine waits on it
        /// before dealing damage.
        /// </summary>
        private bool m_hasKamehamehaFired = false;
        private Coroutine m_mainCoroutine;

        /// <summary>
        /// Sound event IDs kept so the charge loops can be stopped when the beam fires and again in
        /// OnExit.
        /// </summary>
        private uint m_kamehamehaChargeSoundEventID = 0;
        private uint m_kamehamehaChargeVoiceSoundEventID = 0;

        /// <summary>
        /// Builds the tooltip text. The ki cost is formatted with "n0", so it shows no decimals.
        /// </summary>
        public static string GetSkillDescription()
        {
            string returnStr = CreateKiCostDescription(BaseKiCost.ToString("n0")) + "\n" +
                $"Charge and Unleash a God Kamehameha, Dealing {CreateDamageDescription(GetDisplayKamehamehaBaseDamage())} over the course of the blast! \n" +
                $"Then continuing with a God Fist, Dealing {CreateDamageDescription(GetDisplayGodFistBaseDamage())} to each enemy hit!";
            return returnStr;
        }

        public static string GetDisplayKamehamehaBaseDamage()
        {
            // Shows the beam multiplier scaled by the plugin-wide baseDamageMult, as text.
            return (kamehamehaBaseDamageMult * baseDamageMult).ToString();
        }
        public static string GetDisplayGodFistBaseDamage()
        {
            return (godFistBaseDamageMult * baseDamageMult).ToString();
        }

        private bool HasValidHandBones()
        {
            return m_handRightBone != null && m_handLeftBone != null;
        }

        /// <summary>
        /// Midpoint of the two hand bones. It falls back to the world origin when either bone is
        /// missing.
        /// </summary>
        private Vector3 GetCentreHandsPosition()
        {
            if (HasValidHandBones())
            {
                return ((m_handRightBone.transform.position + m_handLeftBone.transform.position) / 2);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// True once fixedAge reaches 6 s, which Update checks every frame while charging.
        /// </summary>
        private bool CanFireKamehameha() { return fixedAge >= minChargeTime; }

        private float GetKamehamehaRadius()
        {
            return kamehamehaBaseRadius;
        }
        /// <summary>
        /// Collision radius used by both the beam and the dash: 5.5 × 1.7 = 9.35 units.
        /// </summary>
        private float GetKamehamehaRadiusForCollision()
        {
            return GetKamehamehaRadius() * 1.7f;
        }

        // God Fist
        private Vector3 m_calculatedVelocity = Vector3.zero;

        /// <summary>
        /// Aim direction captured 0.15 s after firing. It fixes the dash heading, the hip pose and
        /// where the dash effect is placed.
        /// </summary>
        private Vector3 m_startingDirection = Vector3.zero;

        /// <summary>
        /// fixedAge in seconds at which the dash starts, 1.6 s after the beam fires, while the beam
        /// is still ticking.
        /// </summary>
        private float m_startingGodFistTime = 7.6f;
        private bool m_startedGodFist = false;
        /// <summary>
        /// Dash speed. The velocity is the starting direction times 30.
        /// </summary>
        private const float m_godFistMovementMult = 30f;

        /// <summary>
        /// Set 2.35 s into the dash. It stops the dash's damage checks and lets its velocity decay.
        /// </summary>
        private bool m_endingSkill = false;

        private GameObject m_godFistFX;

        ///<summary> get this value through GetDisplayGodFistBaseDamage() </summary>
        public const float godFistBaseDamageMult = 12f;
        /// <summary>
        /// Kept for the whole state, unlike the per-tick list used by the beam. Each hurt box group
        /// can therefore take dash damage at most once.
        /// </summary>
        private List<HurtBoxGroup> m_alreadyDamaged = new List<HurtBoxGroup>();


        /// <summary>
        /// Called once from Update when the dash begins. Update returns right after it, so dash
        /// velocity and damage start on the next frame.
        /// </summary>
        private void StartGodFist()
        {
            this.m_startedGodFist = true;

            // Probably a better way to do this
            Vector3 rotationAxis = Vector3.Cross(Vector3.up, this.m_startingDirection).normalized;
            // Rotates the dash direction 90° about the horizontal axis perpendicular to it. This
            // gives a vector in the same vertical plane, at right angles to the dash, which is fed
            // to the hip pose.
            Vector3 hipRotationVector = Quaternion.AngleAxis(90f, rotationAxis) * this.m_startingDirection;

            // The flag passed in is true when the dash aims downward.
            this.m_characterModelSwap.SetHipRotationVector(hipRotationVector, this.m_startingDirection.y < 0f);
            this.m_characterModelSwap.SetChestTargetLookAt(Vector3.zero);

            // Unground so the motor does not snap the character back to the floor while it flies
            // along the dash direction.
            this.characterMotor.Motor.ForceUnground();

            this.PlayAnimationNetworked(IdleUpperAnimationStateName, 0f, 1);
            this.PlayAnimationNetworked(GodFistAnimationStateName, 0.15f, 0);

            Wave wave = new Wave
            {
                amplitude = 0.4f,
                frequency = 50f,
                cycleOffset = 0f
            };
            // The shake lasts from dash start until 0.8 s before the state ends: 10.4 − 0.8 − 7.6
            // = 2.0 s.
            ShakeEmitter.CreateSimpleShakeEmitter(this.transform.position, wave, TotalSkillDuration - 0.8f - m_startingGodFistTime, 100f, true);

            // Spawn GodFist Particles
            if (m_godFistFX == null)
            {
                // Spawned only once. Update repositions and re-aims it every frame, so the initial
                // transform matters little.
                m_godFistFX = SpawnFX(Assets.GodFistKamehamehaP2FX, Vector3.zero, Quaternion.Euler(this.m_calculatedVelocity.normalized), -1f);
            }

            PlayVoiceSoundEvent(this.characterBody.gameObject, Sounds.godfistkamehameha_yell_voice, 100);
        }

        /// <summary>
        /// Length of the whole state in seconds of fixedAge. After this, FixedUpdate on the
        /// authority returns to the main state.
        /// </summary>
        const float TotalSkillDuration = 10.4f;

        /// <summary>
        /// Bones and the charge effect are set up on every peer. Animation, coroutine, sounds,
        /// stats and camera are set up only on the authority.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            m_handRightBone = this.characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.RightHand);
            m_handLeftBone = this.characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.LeftHand);

            if (isAuthority)
            {
                PlayAnimationNetworked(ChargeAnimationStateName, 0f, 1);

                // Entity states are not MonoBehaviours, so the coroutine runs on the model-swap
                // component. OnExit stops it through the stored handle.
                m_mainCoroutine = base.m_characterModelSwap.StartCoroutine(this.MainCoroutine());

                m_kamehamehaChargeSoundEventID = PlaySoundEvent(this.characterBody.gameObject, Sounds.kamehameha_charge, 100);
                m_kamehamehaChargeVoiceSoundEventID = PlayVoiceSoundEvent(this.characterBody.gameObject, Sounds.godfistkamehameha_charge_voice, 100);

                BonusStatBundle godFistKamehamehaBonus = new BonusStatBundle(m_bsbName);
                godFistKamehamehaBonus.AddBonusStat("armor", false, m_baseArmorAdd);
                godFistKamehamehaBonus.AddBonusStat("moveSpeed", true, -m_multMovementSpeed);
                // +200 armor and −50% move speed last until OnExit removes the bundle by its name.
                GetBonusStatHandler().AddBonusStatBundle(godFistKamehamehaBonus);
                m_allowHover = true;
                m_canBeStunned = false;

                // The camera offset is saved before being doubled so that OnExit can put back the
                // exact original.
                m_originalCameraPosition = cameraTargetParams.cameraParams.standardLocalCameraPos;
                cameraTargetParams.cameraParams.standardLocalCameraPos *= 2f;

                Wave wave = new Wave
                {
                    amplitude = 0.1f,
                    frequency = 50f,
                    cycleOffset = 0f
                };
                // Light shake lasting exactly the 6 s charge.
                ShakeEmitter.CreateSimpleShakeEmitter(this.transform.position, wave, minChargeTime, 100f, false);
            }

            currentChargeFX = SpawnFX(Assets.GodFistKamehamehaChargeFX, Vector3.zero, Quaternion.identity, -1f);
        }

        Vector3 m_originalCameraPosition;

        public override void Update()
        {
            base.Update();

            // Runs on all peers so the charge glow follows the hands' midpoint.
            if (currentChargeFX && HasValidHandBones())
            {
                currentChargeFX.transform.position = GetCentreHandsPosition();
            }

            if (isAuthority)
            {
                // Charging up Magic
                if (!this.m_hasKamehamehaFired)
                {
                    // Keeps the body facing the horizontal aim direction during the charge.
                    characterDirection.moveVector = GetAimRayDirectionXZ();
                    StartAimMode(2f, true);

                    // On the frame the charge completes, movement is reset and the beam fires.
                    // ProcessMainStateMovement still runs afterwards in that same frame.
                    if (CanFireKamehameha())
                    {
                        ResetMainStateMovement();
                        FireKamehameha();
                    }

                    ProcessMainStateMovement();
                }
                else
                {
                    // lock pos
                    characterMotor.velocity = Vector3.zero;

                    // Until the dash starts at 7.6 s, velocity stays zero, so the character hovers
                    // in place while the beam fires.
                    if (this.fixedAge > this.m_startingGodFistTime)
                    {
                        if (!this.m_startedGodFist)
                        {
                            this.StartGodFist();
                            return;
                        }

                        this.characterMotor.Motor.ForceUnground();
                        if (this.m_endingSkill)
                        {
                            // Lerp by deltaTime drains only a small share each frame (about 1.7%
                            // at 60 fps), so the dash eases out instead of stopping dead.
                            characterMotor.velocity = Vector3.Lerp(characterMotor.velocity, Vector3.zero, Time.deltaTime);
                        }
                        else
                        {
                            characterMotor.velocity = this.m_calculatedVelocity;
                        }

                        // The end point is 7.6 + 2.35 = 9.95 s. Emission stops there, but the
                        // particles already alive can finish.
                        if (this.fixedAge > this.m_startingGodFistTime + 2.35f && !this.m_endingSkill)
                        {
                            this.m_endingSkill = true;
                            foreach (ParticleSystem particleSystem in m_godFistFX.GetComponentsInChildren<ParticleSystem>())
                            {
                                particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                            }
                        }

                        // Moves the body to the fake-actor layer during the dash. The motor must
                        // rebuild its collidable layers to see the change; OnExit puts back the
                        // default layer.
                        this.gameObject.layer = LayerIndex.fakeActor.intVal;
                        this.characterMotor.Motor.RebuildCollidableLayers();

                        if (this.m_godFistFX != null)
                        {
                            // Keeps the effect 2 units ahead along the dash and 0.4 up, facing
                            // along the dash.
                            this.m_godFistFX.transform.position = this.transform.position + this.m_startingDirection * 2f + new Vector3(0f, 0.4f, 0f);
                            this.m_godFistFX.transform.LookAt(this.transform.position + this.m_startingDirection * 10f);
                        }

                        if (!this.m_endingSkill)
                        {
                            // A sphere around the body, 9.35 units in radius, checked every frame.
                            // Because of m_alreadyDamaged, only enemies not yet struck take
                            // damage.
                            Collider[] enemies = this.GodFistCollectEnemies(GetKamehamehaRadiusForCollision(), base.transform.position);
                            // The extra shake and hit sound play only on frames where at least one
                            // new enemy was struck.
                            if (this.GodFistColliderDamage(enemies, godFistBaseDamageMult, 1f))
                            {
                                Wave wave = new Wave
                                {
                                    amplitude = 0.2f,
                                    frequency = 50f,
                                    cycleOffset = 0f
                                };
                                ShakeEmitter.CreateSimpleShakeEmitter(this.transform.position, wave, 0.15f, 100f, true);

                                PlaySoundEvent(this.gameObject, Sounds.godfistkamehameha_hit, 100);
                            }
                        }

                    }
                }
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // The authority ends the whole skill at 10.4 s.
            if (fixedAge > TotalSkillDuration && isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }

            if (fixedAge > minChargeTime && !isAuthority)
            {
                this.outer.SetNextStateToMain(); // upon kamehameha firing client side forcefully ends state, fixes incorrect bone positions and states
                return;
            }
        }
        
        /// <summary>
        /// Authority-only. It sleeps until the beam fires, then adds a 0.15 s delay before locking
        /// in the aim, dash velocity and beam geometry.
        /// </summary>
        private IEnumerator MainCoroutine()
        {
            // Beam stuff
            yield return new WaitUntil(() => m_hasKamehamehaFired);
            yield return new WaitForSeconds(0.15f);

            this.m_startingDirection = GetAimRayDirection();
            this.m_calculatedVelocity = this.m_startingDirection * m_godFistMovementMult;

            SpawnKamehamehaFX();

            // 40 / 60 ≈ 0.667 times damageStat per tick, which over 60 ticks gives 40 times
            // damageStat before crits.
            float finalPerHitDamageMult = kamehamehaBaseDamageMult / kamehamehaNumHits;

            Vector3 finalStartPosition = GetCentreHandsPosition();
            // Start and end are fixed here, so the beam's hit area does not follow later aim
            // changes.
            Vector3 finalEndPosition = GetCentreHandsPosition() + (GetAimRayDirection() * kamehamehaBaseRange);

            currentBeamDirection = (finalEndPosition - finalStartPosition).normalized;

            for (int i = 0; i < kamehamehaNumHits; i++)
            {
                // Each tick re-queries the capsule, so an enemy inside it can be hit on every
                // tick: up to 60 times.
                Collider[] enemyArray = KamehamehaCollectEnemies(GetKamehamehaRadiusForCollision(), finalStartPosition, finalEndPosition);
                KamehamehaColliderDamage(enemyArray, finalPerHitDamageMult, kamehamehaCoeff);

                yield return new WaitForSeconds(kamehamehaDuration / kamehamehaNumHits);
            }

            // Emission stops after the last tick, so the effect fades out instead of vanishing.
            if (currentBeamFX)
            {
                foreach (ParticleSystem particleSystem in currentBeamFX.GetComponentsInChildren<ParticleSystem>())
                {
                    particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
            }
        }

        /// <summary>
        /// The effect is placed 2.5 units ahead of the left hand with a small pitch offset and
        /// lives for the beam duration.
        /// </summary>
        private void SpawnKamehamehaFX()
        {
            // Beam VFX
            Vector3 position = m_handLeftBone.transform.position + GetAimRayDirection() * 2.5f;
            Quaternion rotation = Quaternion.LookRotation(GetAimRayDirection(), Vector3.up) * Quaternion.Euler(-2.5f, 0, 0);
            float radiusMult = GetKamehamehaRadius();

            this.currentBeamFX = SpawnFX(Assets.GodFistKamehamehaFX, position, rotation, kamehamehaDuration);
            if (currentBeamFX)
            {
                foreach (ParticleSystem particleSystem in currentBeamFX.GetComponentsInChildren<ParticleSystem>())
                {
                    ParticleSystem.MainModule main = particleSystem.main;
                    // Multiplies each particle system's constant start size by the radius (5.5),
                    // so the visual width tracks the radius setting.
                    main.startSize = new ParticleSystem.MinMaxCurve(main.startSize.constant * radiusMult);
                }
            }
        }

        /// <summary>
        /// Called once from Update. It sets the flag that releases the coroutine, swaps from charge
        /// to fire animation and audio, and turns off gravity so the character holds its height.
        /// </summary>
        private void FireKamehameha()
        {
            m_hasKamehamehaFired = true;

            PlayAnimationNetworked(IdleAnimationStateName, 0.0f, 0);
            m_characterModelSwap.SetChestTargetLookAt(transform.position + (GetAimRayDirection() * 10f));

            DestroyCurrentChargeFX();
            this.PlayAnimationNetworked(this.FireAnimationStateName, 0f, 1);
            StopSoundEvent(ref m_kamehamehaChargeSoundEventID);
            StopSoundEvent(ref m_kamehamehaChargeVoiceSoundEventID);
            PlaySoundEvent(this.characterBody.gameObject, Sounds.godfistkamehameha_fire, 100);
            PlayVoiceSoundEvent(this.characterBody.gameObject, Sounds.godfistkamehameha_fire_voice, 100);

            Wave wave = new Wave
            {
                amplitude = 0.6f,
                frequency = 50f,
                cycleOffset = 0f
            };
            // Strong shake lasting the beam duration plus 0.1 s, with twice the radius of the
            // other shakes.
            ShakeEmitter.CreateSimpleShakeEmitter(this.transform.position, wave, kamehamehaDuration + 0.1f, 200f, false);

            characterMotor.useGravity = false;
        }

        private Collider[] KamehamehaCollectEnemies(float radius, Vector3 positionStart, Vector3 positionEnd)
        {
            return Physics.OverlapCapsule(positionStart, positionEnd, radius, LayerIndex.entityPrecise.mask);
        }

        /// <summary>
        /// The damaged-groups list is new on each call. A body with several hurt boxes takes one
        /// hit per tick, but takes it again on later ticks.
        /// </summary>
        private bool KamehamehaColliderDamage(Collider[] colliders, float damageMulti, float coeff)
        {
            IEnumerable<Collider> collidersWithHurtBox = colliders.Where((Collider x) => x.GetComponent<HurtBox>() != null);
            List<HurtBoxGroup> alreadyDamaged = new List<HurtBoxGroup>();
            foreach (Collider collider in collidersWithHurtBox)
            {
                HurtBox hurtBox = collider.GetComponentInChildren<HurtBox>();
                // Skips the caster's own body, groups already hit this tick, and any hurt box on
                // the caster's team.
                if (hurtBox != null && !(hurtBox.healthComponent == this.healthComponent) && alreadyDamaged.Where(x => x == hurtBox.hurtBoxGroup).Count() <= 0 && hurtBox.teamIndex != this.teamComponent.teamIndex)
                {
                    alreadyDamaged.Add(hurtBox.hurtBoxGroup);
                    DamageInfo di = new DamageInfo
                    {
                        damage = this.damageStat * damageMulti,
                        attacker = base.gameObject,
                        procCoefficient = coeff,
                        position = hurtBox.transform.position,
                        crit = this.RollCrit(),
                        damageType = DamageType.Stun1s
                    };

                    float force = 500f;
                    // Knockback of 500 along the beam direction.
                    di.force = currentBeamDirection * force;

                    ServerDamageContainer serverDamageContainer = new ServerDamageContainer(di, hurtBox.healthComponent.gameObject);
                    // Damage is sent as a network request carrying the target's health object
                    // rather than applied here.
                    NetRequestDoDamage.Invoke(serverDamageContainer);

                    // The impact effect is placed on the target's collider surface at the point
                    // nearest the caster.
                    Vector3 position = hurtBox.collider.ClosestPoint(transform.position);
                    SpawnFX(Assets.HitFX, position, Quaternion.identity);

                }
            }
            if (alreadyDamaged == null) { return false; }
            return alreadyDamaged.Count() > 0;
        }

        /// <summary>
        /// Safe to call repeatedly. The field is cleared either way, so later checks see null.
        /// </summary>
        private void DestroyCurrentChargeFX()
        {
            if (this.currentChargeFX)
            {
                Destroy(this.currentChargeFX);
            }
            this.currentChargeFX = null;
        }

        private void DestroyCurrentBeamFX()
        {
            if (this.currentBeamFX)
            {
                Destroy(this.currentBeamFX);
            }
            this.currentBeamFX = null;
        }

        private Collider[] GodFistCollectEnemies(float radius, Vector3 position)
        {
            return Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask);
        }
        /// <summary>
        /// Like the beam version, but with no stun or force, and hit groups are remembered across
        /// frames in the field. The team check is separate from the skip checks.
        /// </summary>
        private bool GodFistColliderDamage(Collider[] colliders, float damageMulti, float coeff)
        {
            IEnumerable<Collider> collidersWithHurtBox = colliders.Where((Collider x) => x.GetComponent<HurtBox>() != null);
            bool result = false;
            foreach (Collider collider in collidersWithHurtBox)
            {
                HurtBox hurtBox = collider.GetComponentInChildren<HurtBox>();
                if (hurtBox == null || hurtBox.healthComponent == this.healthComponent || this.m_alreadyDamaged.Where(x => x == hurtBox.hurtBoxGroup).Count() > 0)
                {
                    continue;
                }
                if (hurtBox.teamIndex != this.teamComponent.teamIndex)
                {
                    this.m_alreadyDamaged.Add(hurtBox.hurtBoxGroup);
                    DamageInfo di = new DamageInfo
                    {
                        damage = this.damageStat * damageMulti,
                        attacker = base.gameObject,
                        procCoefficient = coeff,
                        position = hurtBox.transform.position,
                        crit = this.RollCrit(),
                    };

                    ServerDamageContainer serverDamageContainer = new ServerDamageContainer(di, hurtBox.healthComponent.gameObject);
                    NetRequestDoDamage.Invoke(serverDamageContainer);

                    Vector3 position = hurtBox.collider.ClosestPoint(transform.position);
                    // Uses the dragon-fist impact effect instead of the generic hit effect.
                    SpawnFX(Assets.DragonFistImpactFX, position, Quaternion.identity);

                    result = true;
                }

            }
            if (this.m_alreadyDamaged == null) { return false; }
            // True only when this call struck a new enemy, which Update uses to trigger the hit
            // feedback.
            return result;
        }

        // God Fist end

        public override void OnExit()
        {
            base.OnExit();

            // Runs on all peers so the charge loops stop even if the state ends before the beam
            // fires.
            StopSoundEvent(ref m_kamehamehaChargeSoundEventID);
            StopSoundEvent(ref m_kamehamehaChargeVoiceSoundEventID);

            DestroyCurrentBeamFX();
            DestroyCurrentChargeFX();
            m_hasKamehamehaFired = false;

            if (isAuthority)
            {
                // Stops the beam ticks if the state is interrupted mid-beam. Only the authority
                // started the coroutine.
                base.m_characterModelSwap.StopCoroutine(m_mainCoroutine);
                characterMotor.useGravity = true;

                GetBonusStatHandler().RemoveBonusStatBundle(m_bsbName);

                m_characterModelSwap.SetChestTargetLookAt(Vector3.zero);
                m_characterModelSwap.SetHipRotationVector(Vector3.zero, false);

                PlayAnimationNetworked(IdleAnimationStateName, 0f, 0);
                PlayAnimationNetworked(IdleUpperAnimationStateName, 0f, 1);

                // Undoes the fake-actor layer set during the dash. The motor rebuild is needed
                // again for the restored layer to take effect.
                this.gameObject.layer = LayerIndex.defaultLayer.intVal;
                this.characterMotor.Motor.RebuildCollidableLayers();

                ResetMainStateMovement();

                // Restores the camera offset saved in OnEnter, removing the 2× zoom-out.
                cameraTargetParams.cameraParams.standardLocalCameraPos = m_originalCameraPosition;
            }
        }
        /// <summary>
        /// Only interrupts at Vehicle priority or above can cut this state short, so ordinary
        /// skills and pain cannot.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }
    }
}
