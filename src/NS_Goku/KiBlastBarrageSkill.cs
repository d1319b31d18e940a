/*
 * Runs a 2.5 s channelled skill that fires ki blast projectiles alternately from the right and
 * left hands. Update counts a timer down. When the timer runs out, it reloads it with the
 * single-blast animation length, flips the chest-twist target between 90 and 270 degrees, plays
 * the matching animation and fires from one hand. FixedUpdate eases the current twist toward that
 * target, points the model's chest along the twisted aim direction and ends the state after
 * SkillDuration. OnEnter caches the hand bones that FireKiblast uses. All of this runs only on the
 * authority client.
 */
using EntityStates;
using R2API.Utils;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using RoR2.Skills;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace NS_Goku {
    public class KiBlastBarrageSkill : CharacterModSkillState {
        public const string SkillName = "Ki Blast Barrage";
        /// <summary>
        /// Each projectile deals damageStat times 2.05. GetDisplayBaseDamage returns a fixed "205",
        /// so keep it equal to this multiplier times 100 when either one changes.
        /// </summary>
        public const float SkillDamageMult = 2.05f;
        public const float SkillDuration = 2.5f;

        public const string KiblastProjectileName = "KiBlastProjectile";
        public const float ProjectileSpeed = 110f;

        private string FireAnimationStateName = "KiBlastBarrage_Skill_0";
        private string FireAnimationStateName2 = "KiBlastBarrage_Skill_1";
        private string AnimationName_KiBlastBarrage = "KiBlastSingleAnim";

        public static float BaseKiCost = 60f;

        /// <summary>
        /// Spread in degrees; each Euler axis gets its own random offset in the range -3 to 3.
        /// </summary>
        public const float ProjectileSpread = 3f;

        private Transform m_handRightBone = null;
        private Transform m_handLeftBone = null;


        private float m_timePerAttack = 0f;
        private float m_attackTimer = 0f;

        /// <summary>
        /// The current twist angle is eased toward m_targetRotationY. 90 means the last shot came
        /// from the left hand (or no shot yet), and 270 means it came from the right.
        /// </summary>
        private float m_currentDirectionY = 90f;
        private float m_targetRotationY = 90f;
        public static string GetSkillDescription() {
            return CharacterMainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) +
                "\n" + "Unleash an Barrage of Ki Blasts, Dealing " + CharacterMainPlugin.CreateDamageDescription(GetDisplayBaseDamage()) + " with each one!";
        }
        public static string GetDisplayBaseDamage() {
            return 205f.ToString();
        }

        bool HasValidHandBones() {
            return m_handRightBone != null && m_handLeftBone != null;
        }

        /// <summary>
        /// Returns the midpoint of the two hands, or Vector3.zero when either bone was not found.
        /// </summary>
        Vector3 GetCentreHandsPosition() {
            if (HasValidHandBones()) {
                return (m_handRightBone.transform.position + m_handLeftBone.transform.position) / 2f;
            }
            else {
                return Vector3.zero;
            }
        }

        /// <summary>
        /// Needs both hand bones cached in OnEnter, because the chosen bone is used without a null
        /// check.
        /// </summary>
        void FireKiblast(bool isRight) {
            Vector3 handPosition = isRight ? m_handRightBone.position : m_handLeftBone.position;
            Quaternion rotation = Util.QuaternionSafeLookRotation(GetAimRayDirection());
            // The jitter is multiplied on the right, so it is applied in the aim's local space
            // around the aim direction.
            rotation = rotation * Quaternion.Euler(UnityEngine.Random.Range(-ProjectileSpread, ProjectileSpread), UnityEngine.Random.Range(-ProjectileSpread, ProjectileSpread), UnityEngine.Random.Range(-ProjectileSpread, ProjectileSpread));

            // The prefab is looked up by name on every shot. When it is not found, no projectile
            // or sound is made, but the muzzle effect and shake below still run.
            int projectileIndex = ProjectileCatalog.FindProjectileIndex(KiblastProjectileName);
            GameObject prefab = ProjectileCatalog.GetProjectilePrefab(projectileIndex);
            if (prefab != null) {
                // Passes force 1, a crit rolled from critStat, and a speed override of 110.
                ProjectileManager.instance.FireProjectile(prefab, 
                    handPosition, 
                    rotation,
                    base.gameObject, 
                    damageStat * SkillDamageMult, 
                    1f,
                    Util.CheckRoll(critStat, base.characterBody.master), 
                    DamageColorIndex.Default, 
                    null,
                    ProjectileSpeed);

                CharacterMainPlugin.PlaySoundEvent(base.characterBody.gameObject, Sounds.kiblast_fire, 100);
            }

            // Y is flattened so the muzzle effect faces along the ground plane rather than tilting
            // with the aim.
            Vector3 aimDir = GetAimRayDirection();
            aimDir.y = 0f;
            var fxRotation = Quaternion.LookRotation(aimDir, Vector3.up);

            // The effect is parented to the character so it moves with them.
            CharacterMainPlugin.SpawnFX(Assets.KiBlastFireFX, handPosition, fxRotation, 1f).transform.SetParent(base.transform);

            Wave wave = new Wave {
                amplitude = 0.12f,
                frequency = 50f,
                cycleOffset = 0f
            };

            // A 0.1 s shake with amplitude 0.12 and radius 100, centred on the character.
            ShakeEmitter.CreateSimpleShakeEmitter(transform.position, wave, 0.10f, 100f, true);
        }


        public override void OnEnter() {
            base.OnEnter();

            if (isAuthority) {
                m_handRightBone = characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.RightHand);
                m_handLeftBone = characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.LeftHand);

                m_allowHover = true;
                m_skillAttackSpeedCap = 8f;

                // Aim mode is held for the whole skill duration.
                StartAimMode(SkillDuration, true);

                CharacterMainPlugin.PlayVoiceSoundEvent(base.gameObject, Sounds.rapid_yell_voices, 100);
            }
        }
        public override void OnExit() {
            base.OnExit();

            if (isAuthority) {
                // Returns layer 1 to idle and clears the chest look target set every tick in
                // FixedUpdate.
                PlayAnimationNetworked(IdleUpperAnimationStateName, 0f, 1);
                ResetMainStateMovement();
                m_characterModelSwap.SetChestTargetLookAt(Vector3.zero);
            }
        }

        public override void FixedUpdate() {
            base.FixedUpdate();

            if (isAuthority) {
                // Turns the aim direction about world Y by the current twist; the chest then looks
                // at a point 10 units along it.
                Vector3 dir = CharacterMainPlugin.RotateAroundPoint(Vector3.zero, GetAimRayDirection(), Quaternion.Euler(0f, m_currentDirectionY, 0f));

                m_characterModelSwap.SetChestTargetLookAt(transform.position + dir * 10f);

                // With a 0.02 s fixed step the factor is 0.2, so each tick closes 20% of the
                // remaining gap to the target angle.
                m_currentDirectionY = Mathf.Lerp(m_currentDirectionY, m_targetRotationY, Time.deltaTime * 10f);

                if (fixedAge >= SkillDuration) {
                    outer.SetNextStateToMain();
                }
            }
        }

        public override void Update() {
            base.Update();

            if (isAuthority) {
                ProcessMainStateMovement(true);

                // The timer starts at 0, so the first blast fires on the first Update.
                if (m_attackTimer <= 0f) {
                    m_timePerAttack = GetAnimationTime(AnimationName_KiBlastBarrage);
                    m_attackTimer = m_timePerAttack;

                    // Tracing from the start: the target is 90, so this is false. Animation
                    // _Skill_1 plays, the target becomes 270 and the right hand fires. On the next
                    // shot the target is 270, so _Skill_0 plays, the target returns to 90 and the
                    // left hand fires.
                    bool firedRightLast = m_targetRotationY == 270f;

                    PlayAnimationNetworked(firedRightLast ? FireAnimationStateName : FireAnimationStateName2, 0f, 1);
                    m_targetRotationY = !firedRightLast ? 270f : 90f;

                    FireKiblast(!firedRightLast);
                }
                else {
                    // Counts down by frame time; the leftover below zero is not carried into the
                    // next interval.
                    m_attackTimer -= Time.deltaTime;
                }
            }
        }
        public override InterruptPriority GetMinimumInterruptPriority() {
            return InterruptPriority.Vehicle;
        }
    }
}
