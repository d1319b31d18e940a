/*
 * Draws the Kaioken strain bar on the HUD for one KaiokenHandler. The constructor finds the child
 * images and texts by name inside the created UI object, and Init then binds the handler and the
 * hover callbacks. Until Init has run, ValidateElement returns false and DrawElement does nothing.
 * Each draw sets the fill from the strain ratio, pulses the icon while strain is full, shows
 * whether a Kaioken form is available, and rebuilds the tooltip text only while the pointer is
 * over the bar.
 */
using NS_KingModUtilities;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;

namespace NS_Goku
{
    public class UI_Kaioken : UI_Element
    {
        KaiokenHandler m_parent;

        TransformationHandler m_transformationHandler;

        Image m_bar;
        Image m_availability;
        /// <summary>
        /// Non-null while a pulse or its shrink-back tween is set; StrainAnimEnded clears it when
        /// the shrink completes, which is what allows a new pulse to start.
        /// </summary>
        LTDescr m_currentAnim = null;

        Text m_mainTooltipTitleText;

        bool m_displayTooltip = false;

        public UI_Kaioken(GameObject newUIGO)
        {
            m_uiGO = newUIGO;

            // Each lookup name must match a child object in the UI asset exactly.
            m_bar = MainPlugin.FindTransformRecursive(m_uiGO.transform, "Kaioken_Fill").GetComponent<Image>();
            m_kaioken = MainPlugin.FindTransformRecursive(m_uiGO.transform, "Kaioken").gameObject;
            m_availability = MainPlugin.FindTransformRecursive(m_uiGO.transform, "KaiokenAvailability").GetComponent<Image>();
            m_mainTooltip = MainPlugin.FindTransformRecursive(m_uiGO.transform, "Tooltip_main").gameObject;
            m_mainTooltipTitleText = MainPlugin.FindTransformRecursive(m_uiGO.transform, "Tooltip_main_title_text").GetComponent<Text>();
        }

        public bool Init(KaiokenHandler newParent)
        {
            m_parent = newParent;
            // Supplies the tooltip and availability data and is looked up on the same object as
            // the KaiokenHandler.
            m_transformationHandler = m_parent.GetComponent<TransformationHandler>();

            SetupTooltip(m_bar.gameObject, OnKaiokenEnter, OnKaiokenExit);

            return InternalInit();
        }

        public override bool ValidateElement()
        {
            if (m_parent == null)
            {
                return false;
            }

            return true;
        }

        public override void DrawElement()
        {
            if (!ValidateElement())
            {
                return;
            }

            m_bar.fillAmount = m_parent.GetStrainRatio();

            //Do animations
            if (m_parent.GetStrainRatio() == 1)
            {
                // The pulse starts only when the ratio equals exactly 1, and only once, because
                // m_currentAnim stays set while the scale to 1.25 ping-pongs every 0.2 seconds.
                if (m_currentAnim == null)
                {
                    float pulseVal = 1.25f;

                    m_currentAnim = LeanTween.scale(m_kaioken, new Vector3(pulseVal, pulseVal, pulseVal), 0.2f).setLoopPingPong();
                }
            }
            else
            {
                if (m_currentAnim != null)
                {
                    LeanTween.cancel(m_kaioken);

                    m_currentAnim = LeanTween.scale(m_kaioken, Vector3.one, 0.1f).setOnComplete(StrainAnimEnded);
                }
            }

            if (m_displayTooltip && m_transformationHandler != null)
            {
                // Starts as null, and in C# += on a null string acts like an empty string, so the
                // result is just the appended text.
                string mainTTTitleText = null;

                int masteryLevelsUntilNextKaiokenUnlock = m_transformationHandler.GetMasteryLevelsUntilNextKaiokenUnlock();
                if (masteryLevelsUntilNextKaiokenUnlock > 0)
                {
                    // "n0" gives digit grouping with no decimals, and the "s" is added only above
                    // 1, so 1 gives "1 Base Mastery level" and 3 gives "3 Base Mastery levels".
                    mainTTTitleText += $"{MainPlugin.ColorText($"{masteryLevelsUntilNextKaiokenUnlock.ToString("n0")} Base Mastery level{(masteryLevelsUntilNextKaiokenUnlock > 1 ? "s" : "")}", "#FF5400")} until next unlock";
                }
                else
                {
                    mainTTTitleText += $"All {MainPlugin.ColorText("Kaioken Forms", "#FF5400")} unlocked";
                }

                m_mainTooltipTitleText.text = mainTTTitleText;
            }

            //Availability
            m_availability.gameObject.SetActive(m_transformationHandler.IsKaiokenTransformationAvailable());

            m_mainTooltip.SetActive(m_displayTooltip);
        }

        void StrainAnimEnded()
        {
            m_currentAnim = null;
        }

        public static void AddUIElement_Hook(Transform bottomLeftCluster_Transform, Transform bottomRightCluster_Transform, Transform barRoots_Transform)
        {
            // Only the bottom-left cluster is used, and Init is not called here, so the element
            // stays inert until Init is called with a KaiokenHandler.
            UIManager.Get().AddUIElement(new UI_Kaioken(UIManager.CreateUIElement(bottomLeftCluster_Transform, GokuAssets.KaiokenUIGO, EHUDSkew.BottomLeft)));
        }

        void OnKaiokenEnter()
        {
            m_displayTooltip = true;
        }

        void OnKaiokenExit()
        {
            m_displayTooltip = false;
        }
    }
}
