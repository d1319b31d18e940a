/*
 * Runs a short teleport skill for the character. On the authority client, OnEnter picks a 0.5 s or
 * 0.2 s state length depending on whether the Kaioken transformation is active. It plays the
 * animation, then raycasts along the aim direction against world geometry up to a range that grows
 * with level. It then starts a coroutine on the CharacterModelSwap component that spawns an
 * effect, calls DoTeleport with the captured direction, hit point and hit flag, and spawns a
 * second effect at the new position. FixedUpdate holds the character still until the state length
 * passes.
 */
using EntityStates;
using R2API.Utils;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using RoR2.Skills;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;
using static RoR2.DotController;

namespace NS_Goku {
    public class InstantTransmissionSkill : CharacterModSkillState {
        public const string SkillName = "Instant Transmission";

        public const float BaseKiCost = 25f;

        /// <summary>
        /// Range is 50 plus 6 per level above 1: level 1 gives 50 units, level 5 gives 50 + 4 * 6 =
        /// 74.
        /// </summary>
        public const float baseTeleportRange = 50f;
        public const float teleportRangeAddPerLevel = 6f;

        private string animName = "InstantTransmission_Anim";
        private string animStateName = "InstantTransmission_Skill_0";

        private Vector3 startingAimDirection = Vector3.zero;
        private Vector3 targetEndLocation = Vector3.zero;

        const float m_baseDuration = 0.5f;
        const float m_fastDuration = 0.2f;

        float m_duration = m_baseDuration;

        private bool m_targetSet = false;

        float currentAnimDuration = 0f;

        /// <summary>
        /// Returns the transform position raised by 0.25 units on Y.
        /// </summary>
        Vector3 GetPlayerPosition() {
            return transform.position + new Vector3(0f, 0.25f, 0f);
        }

        /// <summary>
        /// Virtual so a derived state can supply its own direction; it is read once in OnEnter, and
        /// that direction is kept for the whole teleport.
        /// </summary>
        protected virtual Vector3 GetAimDirectionVector() {
            return GetAimRay().direction;
        }
        public override void OnEnter() {
            base.OnEnter();

            if (isAuthority) {
                // Reset to the base value first so that only the Kaioken check below decides the
                // duration.
                m_duration = m_baseDuration;

                if (GetTransformationHandler() && GetTransformationHandler().IsTransformationActive(ETransformationType.KAIOKEN)) {
                    m_duration = m_fastDuration;
                }

                // The animation length drives both the aim-mode time and every wait in
                // PrimaryCoroutine.
                currentAnimDuration = GetAnimationTime(animName);

                PlayAnimationNetworked(animStateName, 0f, 0);

                StartAimMode(currentAnimDuration);

                startingAimDirection = GetAimDirectionVector();

                float teleportDistance = baseTeleportRange + ((characterBody.level - 1) * teleportRangeAddPerLevel);

                Vector3 origin = GetAimRay().origin;

                // Only the world layer is tested, so characters do not stop the ray; on a miss
                // m_targetSet stays false and DoTeleport receives false.
                if (Physics.Raycast(origin, startingAimDirection, out RaycastHit hitInfo, teleportDistance, LayerIndex.world.mask)) {
                    targetEndLocation = hitInfo.point;
                    m_targetSet = true;
                }

                m_characterModelSwap = gameObject.GetComponentInChildren<CharacterModelSwap>();

                // The coroutine is hosted on this component, so without a CharacterModelSwap no
                // effects are spawned and no teleport happens.
                if (m_characterModelSwap != null) {
                    m_characterModelSwap.StartCoroutine(PrimaryCoroutine());
                }
            }
        }

        /// <summary>
        /// Waits are fractions of the animation length, not of m_duration: with a 1 s animation the
        /// first effect comes at 0.1 s, the teleport at 0.35 s and the second effect at 0.55 s.
        /// OnExit does not stop the coroutine, so it can keep running after a 0.2 s Kaioken state
        /// has ended.
        /// </summary>
        IEnumerator PrimaryCoroutine() {
            yield return new WaitForSeconds(currentAnimDuration * 0.1f);

            CharacterMainPlugin.SpawnFX(Assets.InstantTransmissionFX, transform.position, Quaternion.identity, 2f);

            yield return new WaitForSeconds(currentAnimDuration * 0.25f);
            DoTeleport(startingAimDirection, this.targetEndLocation, m_targetSet);

            yield return new WaitForSeconds(currentAnimDuration * 0.2f);

            CharacterMainPlugin.SpawnFX(Assets.InstantTransmissionFX, transform.position, Quaternion.identity, 2f);
        }
        public override void FixedUpdate() {
            base.FixedUpdate();

            if (isAuthority) {
                // Velocity is zeroed every tick so gravity and input cannot move the character
                // before or after the teleport.
                this.characterMotor.velocity = Vector3.zero;

                if (fixedAge > m_duration) {
                    outer.SetNextStateToMain();
                    return;
                }
            }
        }
        public override void Update() {
            base.Update();
        }

        public static string GetSkillDescription() {
            return CharacterMainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) + "\n"
                + "Focus on your target and teleport!\n"
                + "Distance increases per level!\n"
                + CharacterMainPlugin.ColorText("Bonus Distance only applies with a target", CharacterMainPlugin.EXTRAINFO_HEX_COLOUR);
        }

        public override void OnExit() {

            // Calls RemoveHideBodyCounter only on authority, because m_characterModelSwap is only
            // looked up there.
            if (isAuthority && m_characterModelSwap != null) {
                m_characterModelSwap.RemoveHideBodyCounter();
            }

            base.OnExit();
        }
        /// <summary>
        /// Returns Vehicle, so only a state of Vehicle priority or higher can cut the teleport
        /// short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() {
            return InterruptPriority.Vehicle;
        }
    }
}
