/*
 * Extends the Ki charge state so that each charging update also drains Kaioken strain, alongside
 * the base charging. The state can only be interrupted at Vehicle priority or above.
 */
using EntityStates;
using NS_KingModUtilities;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{
    public class GokuKichargeSkill : KichargeSkill
    {
        #region Properties

        /// <summary>
        /// At 0.20, a full bar empties after five seconds of charging, not counting strain added
        /// during that time.
        /// </summary>
        public const float strainPercentReductionPerSecond = 0.20f; //Fraction of max strain removed per second while charging

        private KaiokenHandler m_kaiokenHandler;

        #endregion //Properties

        #region Descriptions

        public static string GetSkillDescription()
        {
            return $"{ConstructSkillDescription(16.0f)}\n" + $"{MainPlugin.ColorText("Mitigates strain, allowing for extended Kaioken usage.",
                "#03f4fc")}";
        }
        #endregion

        #region State

        public override void OnEnter()
        {
            // Both assignments come before base.OnEnter, so they are already set when the base
            // state starts.
            m_chargeVoiceSoundID = GokuSounds.kicharge_voice;

            m_kaiokenHandler = GetComponent<KaiokenHandler>();

            base.OnEnter();
        }

        protected override void OnUpdateKiCharge(float effeciencyMult)
        {
            base.OnUpdateKiCharge(effeciencyMult);
            // A character without a KaiokenHandler still charges Ki and only skips the strain
            // step.
            if(m_kaiokenHandler != null)
            {
                // For example, a max strain of 2.5 gives 0.5 per second, or about 0.0083 per frame
                // at 60 fps. The handler clamps the result at 0, and effeciencyMult does not
                // affect it.
                float mitigationAmt = m_kaiokenHandler.GetMaxStrain() * strainPercentReductionPerSecond;
                m_kaiokenHandler.AddCurrentStrain(-mitigationAmt * Time.deltaTime);
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        public override void OnExit()
        {
            base.OnExit();
        }
        #endregion State

        #region ActionOverrides

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // In RoR2's ordering only Vehicle and Death are at this level or above, so
            // lower-priority states cannot cut the charge short.
            return InterruptPriority.Vehicle;
        }
        #endregion
    }
}
