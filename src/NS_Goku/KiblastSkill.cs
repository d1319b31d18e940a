/*
 * Fires two ki blast projectiles, one from each hand, during a single timed animation. OnEnter
 * runs only on the authority: it sets the state length to twice the single-blast clip, plays the
 * first animation and starts a coroutine. The coroutine fires the right-hand blast, swings the
 * chest target to the other side, plays the second animation and fires the left-hand blast, each
 * at a fixed fraction of that length. Meanwhile FixedUpdate eases the chest look-at yaw and
 * returns to the main state once the length has passed. OnExit stops the coroutine and restores
 * the idle upper-body animation.
 */
using System.Collections;
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using static NS_Goku.CharacterMainPlugin;

namespace NS_Goku
{
    public class KiblastSkill : CharacterModSkillState
    {
        private string abilityAnimMirrorBool = "bMirrorKiblast";

        private string animationName_kiblast = "KiBlastSingleAnim";

        public static string m_skillName = "Double Ki Blast";

        public float kiblastProjectileSpeed = 110f;

        public float kiblastCoeff = 1f;

        /// <summary>
        /// OnEnter overwrites this with twice the single-blast clip length; it sets both the
        /// state's end time and every coroutine delay.
        /// </summary>
        private float m_currentAnimDuration = 999.9f;

        /// <summary>
        /// Current yaw offset in degrees applied to the aim direction for the chest look-at;
        /// FixedUpdate eases it toward m_targetRotationY.
        /// </summary>
        private float m_currentDirectionY = 90f;

        /// <summary>
        /// Starts at 90 to twist the chest for the right-hand blast; MainCoroutine sets it to 270
        /// after the first shot so the lerp swings to the opposite side.
        /// </summary>
        private float m_targetRotationY = 90f;

        private ClientAnimatorTriggerContainer netTriggerContainer;
        private CharacterModelSwap thisCharacter;
        private Coroutine m_mainCoroutine;

        public const string KiblastProjectileName = "KiBlastProjectile";

        public const float kibastCollisionRadius = 0.8f;

        /// <summary>
        /// Per-projectile multiplier on damageStat; GetDisplayBaseDamage shows the same factor as a
        /// percentage.
        /// </summary>
        public const float kiblastBaseDamageMult = 1.88f;

        private Transform m_handRightBone;

        private Transform m_handLeftBone;

        private bool HasValidHandBones()
        {
            return m_handRightBone != null && m_handLeftBone != null;
        }

        public static string GetSkillDescription()
        {
            return CreateKiCostDescription("6") + "\nFire off a speedy Double Ki Blast! \nDealing " + CreateDamageDescription(GetDisplayBaseDamage()) + " for each one!\n";
        }

        public static string GetDisplayBaseDamage()
        {
            // Hard-coded percentage form of kiblastBaseDamageMult (1.88 × 100), so the two must
            // change together.
            return 188f.ToString();
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Non-authority instances skip all setup and keep default field values; FixedUpdate
            // and OnExit also act only on the authority.
            if (!base.isAuthority)
            {
                return;
            }
            m_animationSpeedMulti = 0.35f;
            m_skillAttackSpeedCap = 8f;
            netTriggerContainer = new ClientAnimatorTriggerContainer();
            netTriggerContainer.characterDirection = base.characterDirection.gameObject;
            // Doubled because two single-blast animations play back to back; for example, a 0.8 s
            // clip gives a 1.6 s state.
            m_currentAnimDuration = GetAnimationTime(animationName_kiblast) * 2f;
            PlayAnimationNetworked("Kiblast_Skill_0", 0f, 1);
            StartAimMode(1f);
            m_handRightBone = base.characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.RightHand);
            m_handLeftBone = base.characterDirection.modelAnimator.GetBoneTransform(HumanBodyBones.LeftHand);
            thisCharacter = gameObject.GetComponentInChildren<CharacterModelSwap>();
            // The coroutine runs on the CharacterModelSwap component, and its handle is kept so
            // OnExit can stop it.
            m_mainCoroutine = thisCharacter.StartCoroutine(MainCoroutine());
            m_allowHover = true;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.isAuthority)
            {
                // Rotates the aim direction about the origin by the eased yaw, so the chest faces
                // 90° or 270° off the aim; the look-at point lies 10 units along that direction.
                Vector3 rayRotatedAimDirection = RotateAroundPoint(Vector3.zero, GetAimRayDirection(), Quaternion.Euler(0, m_currentDirectionY, 0));
                m_characterModelSwap.SetChestTargetLookAt(transform.position + rayRotatedAimDirection * 10f);

                ProcessMainStateMovement();

                // Ends the state once fixedAge passes the doubled duration, whatever point the
                // coroutine has reached.
                if (base.fixedAge >= m_currentAnimDuration)
                {
                    outer.SetNextStateToMain();
                    return;
                }

                // Inside FixedUpdate, Time.deltaTime is the fixed step; at 50 Hz the factor is
                // 0.2, so each tick closes 20% of the remaining gap.
                m_currentDirectionY = Mathf.Lerp(m_currentDirectionY, m_targetRotationY, Time.deltaTime * 10f);
            }
        }

        private IEnumerator MainCoroutine()
        {
            // The first blast fires at 21% of the duration, the second animation starts at 36% and
            // the second blast fires at 57%; with 1.6 s these fall at about 0.34 s, 0.58 s and
            // 0.91 s.
            yield return new WaitForSeconds(m_currentAnimDuration * 0.21f);
            FireKiblast(isRight: true);
            m_targetRotationY = 270;
            yield return new WaitForSeconds(m_currentAnimDuration * 0.15f);
            PlayAnimationNetworked("Kiblast_Skill_1", 0.25f, 1);
            yield return new WaitForSeconds(m_currentAnimDuration * 0.21f);
            FireKiblast(isRight: false);
        }

        private void FireKiblast(bool isRight)
        {
            Vector3 firePosition = Vector3.zero;
            if (transform.Find("ModelBase") != null)
            {
                // Spawn point is one unit above the body's position and half a unit ahead of its
                // facing.
                firePosition = transform.position + new Vector3(0f, 1f, 0f) + base.characterDirection.forward / 2f;
            }

            Quaternion rotation = Util.QuaternionSafeLookRotation(GetAimRayDirection());
            // The projectile is looked up by name on every shot; if it is not found, no projectile
            // or sound is produced, but the hand effect below still spawns.
            GameObject projectilePrefab = ProjectileCatalog.GetProjectilePrefab(ProjectileCatalog.FindProjectileIndex(KiblastProjectileName));
            if (projectilePrefab != null)
            {
                // Damage is damageStat × 1.88, crit is rolled separately for each blast, and the
                // projectile speed is overridden to 110.
                ProjectileManager.instance.FireProjectile(projectilePrefab, firePosition, rotation, base.gameObject, damageStat * kiblastBaseDamageMult, 1f, Util.CheckRoll(critStat, base.characterBody.master), DamageColorIndex.Default, null, kiblastProjectileSpeed);
                PlaySoundEvent(base.characterBody.gameObject, Sounds.kiblast_fire, 100);
            }

            var dir = GetAimRayDirection();
            dir.y = 0; //makes the fx face flat

            // The right hand is used for the first blast and the left for the second, matching the
            // two animations.
            var handPosition = isRight ? m_handRightBone.position : m_handLeftBone.position;
            var lookRotation = Quaternion.LookRotation(dir, Vector3.up);
            var instance = SpawnFX(Assets.KiBlastFireFX, handPosition, lookRotation, 1f);
            // Parented to the character so the muzzle flash moves with it.
            instance.transform.SetParent(transform);
        }

        public override void OnExit()
        {
            if (base.isAuthority)
            {
                // Stopping the coroutine here prevents a pending blast from firing after an
                // interrupted state has exited.
                thisCharacter.StopCoroutine(m_mainCoroutine);
                ResetMainStateMovement();
                PlayAnimationNetworked(IdleUpperAnimationStateName, 0f, 1);
                m_characterModelSwap.SetChestTargetLookAt(Vector3.zero);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }
    }
}
