/*
 * KingUtil converts percentages to multipliers and minutes to seconds. KichargeSkill is a held
 * skill. On the authority client, OnEnter plays the animation, turns off gravity, starts the loop
 * sound, adds an armor bonus and a long camera shake. It also starts a coroutine on the model swap
 * component that spawns the charge effect and sets a finish flag once skill3 is released. While
 * the state lasts, FixedUpdate adds ki and removes strain each tick, and ends the state when the
 * flag is set. OnExit undoes each of those setup steps, and Update keeps the effect on the
 * character and tinted to the current main transformation.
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
using RoR2.Navigation;
namespace NS_Goku {
    public static class KingUtil {

        /// <summary>
        /// Divides by 100: 16 gives 0.16.
        /// </summary>
        public static float PercentToMult(float percentVal) {
            return percentVal / 100f;
        }
        /// <summary>
        /// Dividing by the float 100f avoids integer truncation, so 50 gives 0.5 rather than 0.
        /// </summary>
        public static float PercentToMult(int percentVal) {
            return percentVal / 100f;
        }
        public static float MultToPercent(float multVal) {
            return multVal * 100f;
        }
        public static float MultToPercent(int multVal) {
            return multVal * 100f;
        }

        /// <summary>
        /// Multiplies by 60: 2 minutes gives 120 seconds.
        /// </summary>
        public static float MinutesToSeconds(float minutes) {
            return minutes * 60f;
        }
        public static float MinutesToSeconds(int minutes) {
            return minutes * 60f;
        }
    }
    public class KichargeSkill : CharacterModSkillState {
        private bool m_hasKiChargeFinished;
        private GameObject currentChargeFX;

        /// <summary>
        /// Percent of max ki restored per second, converted through PercentToMult before use.
        /// </summary>
        public const float kiPercentIncreasePerSecond = 16f;
        public static string GetDisplayKiIncreasePerSecond() {
            return KichargeSkill.kiPercentIncreasePerSecond.ToString();
        }

        /// <summary>
        /// Used directly as a multiplier on max strain, so 0.2 means one fifth of max strain per
        /// second.
        /// </summary>
        public const float strainPercentReductionPerSecond = 0.2f;

        /// <summary>
        /// Multiplier applied to both ki gain and strain reduction while airborne.
        /// </summary>
        public const float reductionInAir = 0.4f;
        /// <summary>
        /// Above this current-ki ratio, both rates are halved again.
        /// </summary>
        public const float kiRatioThreshold = 0.6f;

        private uint m_KiChargeSoundEventID;

        private string kiChargeAnimName = "KiCharge_Skill";
        /// <summary>
        /// The same name is used to add the bundle in OnEnter and to remove it in OnExit, so the
        /// two must match.
        /// </summary>
        public const string m_bsbName = "KiChargeBonus";
        /// <summary>
        /// The armor bonus is 100 when grounded at entry and 50 when airborne. It is decided once
        /// and does not change if the character lands.
        /// </summary>
        public const float m_baseArmorAdd = 100f;

        public static string GetSkillDescription() {
            return "Regenerates " + CharacterMainPlugin.ColorText(GetDisplayKiIncreasePerSecond() + "% Ki ", CharacterMainPlugin.KI_HEX_COLOUR) + "Per Second" + "\n" +
                CharacterMainPlugin.ColorText("Mitigates strain, allowing for extended Kaioken usage.", CharacterMainPlugin.EXTRAINFO_HEX_COLOUR) + "\n" +
                CharacterMainPlugin.ColorText("Using in excess or in the air reduces effectiveness", CharacterMainPlugin.EXTRAINFO_HEX_COLOUR);
        }
        private ShakeEmitter m_shakeEmitter;
        public override void OnEnter() {
            base.OnEnter();

            if (isAuthority) {
                PlayAnimationNetworked(kiChargeAnimName, 0f, 1);

                m_characterModelSwap.StartCoroutine(MainCoroutine());

                // Gravity stays off for the whole charge and is turned back on in OnExit.
                characterMotor.useGravity = false;

                // The event ID is kept so OnExit can stop the loop.
                m_KiChargeSoundEventID = CharacterMainPlugin.PlaySoundEvent(base.characterBody.gameObject, Sounds.kicharge_loop, 100);

                CharacterMainPlugin.PlayVoiceSoundEvent(base.characterBody.gameObject, Sounds.kicharge_voice, 50);

                CharacterMainPlugin.PlaySoundEvent(base.characterBody.gameObject, Sounds.kicharge_start, 100);

                BonusStatBundle bsb = new BonusStatBundle(m_bsbName);
                bsb.AddBonusStat("armor", false, characterMotor.isGrounded ? m_baseArmorAdd : m_baseArmorAdd / 2);
                GetBonusStatHandler().AddBonusStatBundle(bsb);

                Wave ChargeWave = new Wave {
                    amplitude = 0.1f,
                    frequency = 7f,
                    cycleOffset = 0f
                };

                // A duration of float.MaxValue keeps the shake going until OnExit destroys its
                // GameObject; its radius is 200.
                m_shakeEmitter = ShakeEmitter.CreateSimpleShakeEmitter(transform.position, ChargeWave, float.MaxValue, 200, false);
            }
        }

        public override void Update() {
            base.Update();

            // currentChargeFX is only set by the coroutine started on authority, so only there
            // does this block run.
            if (currentChargeFX) {

                currentChargeFX.transform.position = base.transform.position;
                var themeColor = (GetTransformationHandler().GetCurrentTransformationState(ETransformationType.MAIN) as MainTransformationState).GetKiChargeColor();

                if (GetTransformationHandler() != null) {

                    var effectLayer = currentChargeFX.GetComponentInChildren<Xft.EffectLayer>();
                    if (effectLayer != null) {

                        // Both the Xft effect layer and the particle system take the main
                        // transformation's ki charge colour.
                        effectLayer.Color1 = themeColor;
                    }

                    var particleSystemMain = currentChargeFX.GetComponentInChildren<ParticleSystem>().main;
                    particleSystemMain.startColor = themeColor;
                }
            }

            // Velocity is zeroed every frame, on every peer, to pin the character in place while
            // charging.
            characterMotor.velocity = Vector3.zero;
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            if (!isAuthority)
                return;

            if (m_hasKiChargeFinished) {
                outer.SetNextStateToMain();
                return;
            }

            if (GetKiHandler()) {

                // Example with max ki 100 and max strain 100: grounded with a ki ratio of 0.5
                // gives 16 ki and 20 strain per second. In the air this drops to 6.4 and 8, and in
                // the air above the 0.6 ratio it drops to 3.2 and 4.
                float kiIncreasePerSecond = GetKiHandler().GetMaxKi() * KingUtil.PercentToMult(KichargeSkill.kiPercentIncreasePerSecond);

                float strainReductionPerSecond = GetTransformationHandler().GetMaxStrain() * KichargeSkill.strainPercentReductionPerSecond;

                if (!characterMotor.isGrounded) {
                    kiIncreasePerSecond *= KichargeSkill.reductionInAir;
                    strainReductionPerSecond *= KichargeSkill.reductionInAir;
                }
                if (GetKiHandler().GetCurrentKiRatio() > KichargeSkill.kiRatioThreshold) {
                    kiIncreasePerSecond *= 0.5f;
                    strainReductionPerSecond *= 0.5f;
                }

                // The per-second rate is scaled by the tick length, so the gain does not depend on
                // the tick rate.
                GetKiHandler().AddCurrentKi(kiIncreasePerSecond * Time.deltaTime);

                // A negative amount lowers strain.
                GetTransformationHandler().AddCurrentStrain(-strainReductionPerSecond * Time.deltaTime);
            }
        }
        IEnumerator MainCoroutine() {
            SpawnKiChargeFX();
            // Polls each frame until the skill3 button is up; the flag is then acted on in the
            // next FixedUpdate.
            yield return new WaitUntil(() => inputBank.skill3.down == false);
            m_hasKiChargeFinished = true;
        }
        private void SpawnKiChargeFX() {
            // Passes -1 as the lifetime; OnExit destroys the effect explicitly.
            currentChargeFX = CharacterMainPlugin.SpawnFX(Assets.KiChargeFX, base.transform.position, Quaternion.identity, -1f);
        }

        public override void OnExit() {
            base.OnExit();

            if (isAuthority) {
                if (currentChargeFX) {
                    Destroy(currentChargeFX);
                }
                currentChargeFX = null;
                // The flag and effect reference are cleared here in case this instance is entered
                // again.
                m_hasKiChargeFinished = false;
                characterMotor.useGravity = true;

                PlayAnimationNetworked(IdleUpperAnimationStateName, 0f, 1);

                CharacterMainPlugin.StopSoundEvent(ref m_KiChargeSoundEventID);

                GetBonusStatHandler().RemoveBonusStatBundle(m_bsbName);

                // Destroys the shake that was started with an unbounded duration.
                Destroy(m_shakeEmitter.gameObject);
            }
        }
        public override InterruptPriority GetMinimumInterruptPriority() {
            return InterruptPriority.Vehicle;
        }
    }
}
