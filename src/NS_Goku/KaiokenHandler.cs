/*
 * Tracks Kaioken strain on the authority and punishes overuse. While Kaioken is active outside a
 * cutscene, strain rises at a rate set by the Kaioken and main forms. At the maximum, a 33% roll
 * after each interval of more than one second may stun the character, zero the strain and reset
 * transformations. While Kaioken is inactive, strain drains one unit per second; Ki charging also
 * lowers it through AddCurrentStrain. A mastery level-up rebuilds the maximum.
 */
using NS_KingModUtilities;
using RoR2;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{
    public class KaiokenHandler : CharacterModComponent
    {
        #region Properties

        private TransformationHandler m_transformationHandler;
        private KiHandler m_kiHandler;

        /// <summary>
        /// This holds 8 only until RecalculateMaxStrain first runs and replaces it.
        /// </summary>
        private float m_maxStrain = 8.0f;                          //How long can this be Kaioken form be active
        /// <summary>
        /// SetCurrentStrain keeps this between 0 and m_maxStrain.
        /// </summary>
        private float m_currentStrain = 0;                      //How long has Kaioken form been active
        private const float m_baseMaxStrain = 0.50f;               //Base strain amount you have, from 0-100% of m_maxStrain (total strain amount, WITHOUT Kaioken levels)
        private const float m_maxStrainPerLevel = 1.00f;           //How much extra strain you will get per Kaioken level (this is to not kill the strain system, and make the extra strain be proportional to the users' max strain)

        /// <summary>
        /// The timer counts up only while strain sits at the maximum outside cutscenes. It is not
        /// reset when strain drops, so a partly counted interval carries over.
        /// </summary>
        private float m_strainStunAttemptTimer = 0;
        private const float m_strainStunAttemptInterval = 1.00f;
        private const float m_strainStunChance = 0.33f;
        #endregion //Properties

        #region Getters/Setters

        public float GetCurrentStrain()
        {
            return m_currentStrain;
        }

        public float GetMaxStrain()
        {
            return m_maxStrain;
        }

        public float GetStrainRatio()
        {
            // For example, 1.25 of 2.5 gives 0.5.
            return m_currentStrain / m_maxStrain;
        }

        public float GetStrainPerSecondBasedOnCurrentTransformations()
        {
            float strainPerSecond = 0;
            var mTState = m_transformationHandler.GetCurrentTransformationState(ETransformationType.NormalTransformation) as MainTransformationState;
            var kTState = m_transformationHandler.GetCurrentTransformationState(ETransformationType.KaiokenTransformation) as KaiokenTransformationState;
            // Both states must be present and of these types, otherwise the rate is 0. For
            // example, a Kaioken rate of 2 per second under a 1.5 multiplier gives 3.
            if (mTState != null && kTState != null)
            {
                strainPerSecond = kTState.GetStrainPerSecond() * mTState.GetStrainMult();
            }
            return strainPerSecond;
        }

        public void RecalculateMaxStrain()
        {
            MainPlugin.DebugLog("Max Strain Recalculated!");
            // Level 1 gives 0.5 and level 4 gives 0.5 + 3 × 1.0 = 3.5. Current strain is only
            // clamped again on its next change.
            m_maxStrain = m_baseMaxStrain + (m_maxStrainPerLevel * (TransformationBank.GetRuntimeTransformationState(0).RuntimeValues.GetCurrentLevel() - 1));
        }

        public void SetCurrentStrain(float val)
        {
            m_currentStrain = val;
            // With a maximum of 2.5, setting 3 stores 2.5 and setting -1 stores 0.
            m_currentStrain = Mathf.Clamp(m_currentStrain, 0, m_maxStrain);
        }

        public void AddCurrentStrain(float val)
        {
            SetCurrentStrain(m_currentStrain + val);
        }
        #endregion

        #region Initialization

        protected override bool InitUI()
        {
            var kaiokenUI = UIManager.Get().FindUIElement("UI_Kaioken") as UI_Kaioken;
            if (kaiokenUI != null)
            {
                // Returns true only when the UI_Kaioken element exists and accepts this handler.
                if (kaiokenUI.Init(this))
                    return true;
            }

            return false;
        }

        public override void Init()
        {
            base.Init();
            m_transformationHandler = GetComponent<TransformationHandler>();
            m_kiHandler = GetComponent<KiHandler>();
        }

        protected override void OnFirstUpdate()
        {
            base.OnFirstUpdate();
            if (IsAuthority())
            {
                // Subscription happens only on the authority, the same condition OnDestroy checks
                // before unsubscribing.
                m_transformationHandler.OnTransformationMasteryLevelUp_Delegate += RecalculateMaxStrain;
            }
        }

        private void OnDestroy()
        {
            if (IsAuthority())
            {
                m_transformationHandler.OnTransformationMasteryLevelUp_Delegate -= RecalculateMaxStrain;
            }
        }
        #endregion

        #region Update

        protected override void InternalUpdate()
        {
            // Non-authority instances keep whatever strain they already hold.
            if (!IsAuthority())
                return;

            // While Kaioken is inactive, strain drains one unit per second, so a full 2.5 bar
            // empties in 2.5 seconds.
            if(m_transformationHandler.IsTransformationActive(ETransformationType.KaiokenTransformation, false))
                OnUpdateKaiokenTransformations();

            else
            {
                //No longer using Kaioken, subtract needed strain
                AddCurrentStrain(-Time.deltaTime);
            }
        }

        void OnUpdateKaiokenTransformations()
        {
            float strainPerSecond = GetStrainPerSecondBasedOnCurrentTransformations();
            var kStateTransform = m_transformationHandler.GetCurrentTransformationState(ETransformationType.KaiokenTransformation)
            as KaiokenTransformationState;

            if (kStateTransform != null)
            {
                //If we are not in a Kaioken cutscene
                if (!IsInTransformingCutscene())
                {
                    //If this character has enough Kaioken usage, stun this character
                    if (GetCurrentStrain() >= m_maxStrain)
                    {
                        // A failed roll, or a character that cannot be stunned, still resets the
                        // timer, so the next attempt waits more than another second.
                        if(m_strainStunAttemptTimer > m_strainStunAttemptInterval)
                        {
                            m_strainStunAttemptTimer = 0;
                            if (UnityEngine.Random.Range(0.0f, 1.0f) < m_strainStunChance)
                            {
                                if (CanBeStunned())
                                {
                                    // Strain is zeroed before StunSelf, which receives the current
                                    // strain rate, and transformations are reset afterwards.
                                    SetCurrentStrain(0);

                                    StunSelf(strainPerSecond);

                                    m_transformationHandler.ResetTransformations(true, true, true, true);
                                }
                            }
                        }

                        else m_strainStunAttemptTimer += Time.deltaTime;
                    }

                    //Otherwise just add the usage per second
                    else
                    {
                        // Strain is added only while below the maximum. The clamp stops it at the
                        // maximum, which starts the stun checks.
                        AddCurrentStrain(strainPerSecond * Time.deltaTime);
                    }
                }

                //Apply corresponding Kaioken bonuses whether we are in a cutscene or not
                if (m_kiHandler != null)
                {
                    // Ki regeneration continues during cutscenes and at maximum strain.
                    m_kiHandler.AddCurrentKi(kStateTransform.GetBonusKiRegenPerSecond() * Time.deltaTime);
                }
            }
        }
        #endregion //Update
    }
}
