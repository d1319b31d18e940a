/*
 * Runs an uncharged beam skill as an entity state. OnEnter finds the hand bones and spawns a
 * charge effect, and on the authority it starts MainCoroutine on m_characterModelSwap. The first
 * authority Update calls FireKamehameha, which sets m_hasKamehamehaFired. The coroutine waits on
 * that flag, spawns the beam effect, applies kamehamehaNumHits capsule damage ticks and then stops
 * the particles. It finally sets m_hasKamehamehaFinished, which FixedUpdate turns into a return to
 * the main state, and OnExit stops the coroutine and restores gravity, movement and the chest look
 * target.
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
    public class AngryKamehamehaSkill : CharacterModSkillState
    {
        /// <summary>
        /// Used only in the description, formatted with "n0", so 60 renders as "60".
        /// </summary>
        public static float BaseKiCost = 60f;

        private string FireAnimationStateName = "AngryKamehameha_Skill_0";

        /// <summary>
        /// Sets the damage-phase length, the beam effect duration and the shake length. Divided by
        /// kamehamehaNumHits it gives the tick spacing: 1.6 / 15 ≈ 0.107 s.
        /// </summary>
        private float firingDuration = 1.6f;

        /// <summary>
        /// This is the total multiplier across all ticks, split evenly. Each tick deals damageStat
        /// × 15.5 / 15 ≈ 1.033 × damageStat to each enemy in the beam.
        /// </summary>
        public const float kamehamehaBaseDamageMult = 15.5f;

        public const int kamehamehaNumHits = 15;

        /// <summary>
        /// The damage capsule runs this far from the hand midpoint along the aim ray.
        /// </summary>
        private float kamehamehaBaseRange = 150f;

        /// <summary>
        /// Multiplies the particle start size, and times 1.7 it gives the collision capsule radius
        /// of 1.7.
        /// </summary>
        private float kamehamehaBaseRadius = 1f;

        private float kamehamehaCoeff = 1f;

        /// <summary>
        /// Set once in MainCoroutine before the first tick and read by ColliderDamage as the
        /// knockback direction. It stays zero until then.
        /// </summary>
        protected Vector3 currentBeamDirection = Vector3.zero;

        public static string GetSkillDescription()
        {
            return
                CharacterMainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) + "\n" +
                    string.Format("Unleash an Angry Kamehameha, Dealing {0} over the course of the blast!",
                    CharacterMainPlugin.CreateDamageDescription(GetDisplayBaseDamage()));
        }

        /// <summary>
        /// Scales the constant by the inherited baseDamageMult for display only.
        /// </summary>
        public static string GetDisplayBaseDamage()
        {
            return (AngryKamehamehaSkill.kamehamehaBaseDamageMult * baseDamageMult).ToString();
        }

        /// <summary>
        /// Returns the same value as GetDisplayBaseDamage because this beam has no charge bonus.
        /// </summary>
        public static string GetDisplayMaxDamage()
        {
            return (AngryKamehamehaSkill.kamehamehaBaseDamageMult * baseDamageMult).ToString();
        }

        /// <summary>
        /// There is no charge term, so the total is the constant itself. MainCoroutine reads it
        /// once.
        /// </summary>
        private float GetTotalKamehamehaDamageMult()
        {
            return AngryKamehamehaSkill.kamehamehaBaseDamageMult;
        }

        /// <summary>
        /// Read from the model animator on entry. Either bone can be null if the rig lacks it,
        /// which is what HasValidHandBones checks.
        /// </summary>
        private Transform m_handRightBone;
        private Transform m_handLeftBone;

        private GameObject currentBeamFX;
        private GameObject currentChargeFX;

        /// <summary>
        /// Once set, Update stops aiming and starts pinning the body, and the coroutine's WaitUntil
        /// releases. OnExit clears it.
        /// </summary>
        private bool m_hasKamehamehaFired = false;
        private Coroutine m_mainCoroutine;

        /// <summary>
        /// Set only at the end of MainCoroutine and polled by FixedUpdate on the authority.
        /// </summary>
        private bool m_hasKamehamehaFinished = false;

        private bool HasValidHandBones()
        {
            return m_handRightBone != null && m_handLeftBone != null;
        }

        /// <summary>
        /// The hand midpoint is both the charge effect position and the start of the damage
        /// capsule. It falls back to the world origin when a bone is missing.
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
        /// There is no condition here, so the authority fires on its first Update.
        /// </summary>
        private bool CanFireKamehameha()
        {
            return true;
        }

        private float GetKamehamehaRadius()
        {
            return kamehamehaBaseRadius;
        }

        /// <summary>
        /// The hit capsule is 1.7 times the visual radius, so a radius of 1 becomes 1.7.
        /// </summary>
        private float GetKamehamehaRadiusForCollision()
        {
            return GetKamehamehaRadius() * 1.7f;
        }

        /// <summary>
        /// The coroutine is started only on the authority, so damage ticks come from one instance.
        /// It is hosted on m_characterModelSwap, which is why OnExit must stop it there. The charge
        /// effect is spawned on every instance.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            m_handRightBone = this.characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.RightHand);
            m_handLeftBone = this.characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.LeftHand);
            if (isAuthority)
            {
                m_mainCoroutine = m_characterModelSwap.StartCoroutine(MainCoroutine());
                m_allowHover = true;
            }
            currentChargeFX = CharacterMainPlugin.SpawnFX(Assets.KamehamehaChargeFX, Vector3.zero, Quaternion.identity, -1f);
        }

        /// <summary>
        /// Every instance keeps the charge effect at the hands. Only the authority aims and fires.
        /// After firing, it turns gravity off and zeroes velocity each frame so the caster hangs in
        /// place for the beam.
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
                    characterDirection.moveVector = GetAimRayDirectionXZ();
                    StartAimMode(2f, true);
                    if (CanFireKamehameha())
                    {
                        FireKamehameha();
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
        /// Leaves the state on the authority once the coroutine has flagged completion.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (m_hasKamehamehaFinished && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// Waits 0.4 s after the fire flag before spawning the beam. The start and end points are
        /// sampled once, so turning afterwards does not move the damage capsule. From firing to
        /// finish takes about 0.4 + 15 × 0.107 ≈ 2.0 s.
        /// </summary>
        private IEnumerator MainCoroutine()
        {
            yield return new WaitUntil(() => m_hasKamehamehaFired);

            yield return new WaitForSeconds(0.4f);

            SpawnKamehamehaFX();

            float totalDamageMultToUse = GetTotalKamehamehaDamageMult();
            // For example, 15.5 / 15 ≈ 1.033 is applied per tick.
            float finalPerHitDamageMult = totalDamageMultToUse / kamehamehaNumHits;

            Vector3 finalStartPosition = GetCentreHandsPosition();
            Vector3 finalEndPosition = GetCentreHandsPosition() + (GetAimRayDirection() * kamehamehaBaseRange);
            currentBeamDirection = (finalEndPosition - finalStartPosition).normalized;

            // Each tick re-queries the capsule, so enemies entering later are hit. Deduplication
            // in ColliderDamage is per call, so an enemy inside for the whole beam takes all 15
            // ticks.
            for (int hitNum = 0; hitNum < kamehamehaNumHits; hitNum++)
            {
                Collider[] enemies = CollectEnemies(GetKamehamehaRadiusForCollision(), finalStartPosition, finalEndPosition);

                // Do Damage...
                ColliderDamage(enemies, finalPerHitDamageMult, kamehamehaCoeff);

                yield return new WaitForSeconds(firingDuration / kamehamehaNumHits);
            }

            // StopEmitting halts new particles and lets the existing ones play out.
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
        /// Lengthens the beam visually. Children named exactly "Line" get their start speed
        /// multiplied by scaleVal. "Head" moves its emitter shape along local Z by startSpeed ×
        /// (scaleVal − 1) × 2, so a scaleVal of 2 with start speed 5 moves it 10 units. MainModule
        /// and ShapeModule write through to the particle system, so changing these locals takes
        /// effect.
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

                    if (beamParticleSystem.name == "Line")
                    {
                        main.startSpeed = main.startSpeed.constant * scaleVal;
                        continue;
                    }
                    else if (beamParticleSystem.name == "Head")
                    {
                        // Split range up over first 2 charges
                        shape.position += new Vector3(0, 0, main.startSpeed.constant * ((scaleVal - 1) * 2));
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Places the beam at the right hand, pushed along the aim by 0.6 × (0.5 + 0.5 ×
        /// GetChargeMult()), which is 0.6 when the multiplier is 1. The beam is rotated 2.5° about
        /// its local X axis.
        /// </summary>
        private void SpawnKamehamehaFX()
        {
            Vector3 beamPosition = (m_handRightBone.transform.position + GetAimRayDirection() * 0.6f * (0.5f + (0.5f * GetChargeMult())));

            Quaternion beamRotation = Quaternion.LookRotation(GetAimRayDirection(), Vector3.up) * Quaternion.Euler(-2.5f, 0, 0);

            float kamehamehaRadius = GetKamehamehaRadius();

            // Sends the effect through SpawnGONetworked with the radius. It also spawns a local
            // copy, kept in currentBeamFX, which is resized here and later stopped.
            SpawnGONetworked(Assets.AngryKamehamehaFX, beamPosition, beamRotation, firingDuration, kamehamehaRadius);

            currentBeamFX = CharacterMainPlugin.SpawnFX(Assets.AngryKamehamehaFX, beamPosition, beamRotation, firingDuration);

            if (currentBeamFX)
            {
                ParticleSystem[] currentBeamFXparticleSystems = currentBeamFX.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem beamParticleSystem in currentBeamFXparticleSystems)
                {
                    ParticleSystem.MainModule main = beamParticleSystem.main;

                    // A radius of 1 keeps the authored size.
                    main.startSize = main.startSize.constant * kamehamehaRadius;
                }
            }

            ScaleKamehamehaFXDistance(GetChargeMult());
        }

        /// <summary>
        /// Sets the fired flag first, so the coroutine resumes and Update stops calling this
        /// method. It therefore runs once per state.
        /// </summary>
        private void FireKamehameha()
        {
            m_hasKamehamehaFired = true;
            PlayAnimationNetworked(IdleAnimationStateName, 0f, 0);

            // The aim direction is yawed by 95° through RotateAroundPoint. Scaled by 10 from the
            // body, it becomes the chest look target.
            Vector3 aimRayAdjust = CharacterMainPlugin.RotateAroundPoint(Vector3.zero, GetAimRayDirection(), Quaternion.Euler(0, 95f, 0));

            m_characterModelSwap.SetChestTargetLookAt(transform.position + aimRayAdjust * 10);
            DestroyCurrentChargeFX();
            PlayAnimationNetworked(FireAnimationStateName, 0f, 1);

            CharacterMainPlugin.PlaySoundEvent(characterBody.gameObject, Sounds.kamehameha_fire, 100);
            // The short yell plays only when the angry voice call returns 0.
            if (CharacterMainPlugin.PlayVoiceSoundEvent(characterBody.gameObject, Sounds.angry_voices, 50) == 0)
            {
                CharacterMainPlugin.PlayVoiceSoundEvent(characterBody.gameObject, Sounds.short_yell_voices, 100);
            }
            Wave centerWave = new Wave()
            {
                amplitude = 0.1f,
                frequency = 50f,
                cycleOffset = 0f
            };
            // The shake lasts firingDuration + 0.1 = 1.7 s, with 200 passed as its range.
            ShakeEmitter.CreateSimpleShakeEmitter(base.transform.position, centerWave, firingDuration + 0.1f, 200f, false);
        }

        /// <summary>
        /// The capsule spans the two points on the entityPrecise layer. Results may include the
        /// caster's own hurtboxes, which ColliderDamage filters out.
        /// </summary>
        private Collider[] CollectEnemies(float radius, Vector3 positionStart, Vector3 positionEnd)
        {
            return Physics.OverlapCapsule(positionStart, positionEnd, radius, LayerIndex.entityPrecise.mask);
        }

        /// <summary>
        /// Keeps colliders that carry a HurtBox, then skips the caster's own health component and
        /// same-team targets. It damages each HurtBoxGroup at most once per call and returns true
        /// if any group was hit.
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
                        // The hit effect goes at the point on the target's collider nearest the
                        // caster.
                        Vector3 clostestPoint = candidateHurtBox.collider.ClosestPoint(base.transform.position);
                        // Same-team hurtboxes are skipped without being recorded in the list.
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
                            // Pushes targets along the beam with a fixed 500 force, independent of
                            // damage.
                            hitDamageInfo.force = currentBeamDirection * force;

                            CharacterMainPlugin.ServerDamageContainer sdc = new CharacterMainPlugin.ServerDamageContainer(hitDamageInfo, candidateHurtBox.healthComponent.gameObject);
                            // Damage is not applied here. It is wrapped with the target's health
                            // object and passed to NetRequestDoDamage.
                            CharacterMainPlugin.NetRequestDoDamage.Invoke(sdc);
                            CharacterMainPlugin.SpawnFX(Assets.HitFX, clostestPoint, Quaternion.identity, 1);
                        }
                    }
                }
            }
            if (damagedHurtBoxGroups == null)
            {
                return false;
            }
            return damagedHurtBoxGroups.Count() > 0;
        }

        /// <summary>
        /// Unity's bool check on the object handles an already-destroyed effect. The field is
        /// cleared so Update stops moving it, which lets both FireKamehameha and OnExit call this.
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
        /// Clears both flags on every instance. On the authority, where the coroutine was started,
        /// it stops the coroutine, restores the gravity that Update disabled, resets movement,
        /// clears the chest target and returns the upper layer to idle.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            DestroyCurrentChargeFX();
            m_hasKamehamehaFired = false;
            m_hasKamehamehaFinished = false;
            if (isAuthority)
            {
                m_characterModelSwap.StopCoroutine(m_mainCoroutine);
                characterMotor.useGravity = true;
                ResetMainStateMovement();
                m_characterModelSwap.SetChestTargetLookAt(Vector3.zero);
                PlayAnimationNetworked(IdleUpperAnimationStateName, 0f, 1);
            }
        }
        /// <summary>
        /// Returns Vehicle as the minimum priority another state needs to interrupt this one.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }
    }
}
