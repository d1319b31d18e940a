/*
 * Draws the ki bar HUD and timed popup text, and switches the special skill between creating and
 * exploding a spirit bomb. KiBarUIHandler is not a component: it reads current, max and cached
 * bonus ki from the KiHandler it is given, and strain from a TransformationHandler on the same
 * object, so its DrawGUI must be called from an OnGUI pass. PopUpTextHandler counts down a
 * lifetime set by SetNewPopUpText and fades the text in the final two seconds. SpiritbombHandler
 * checks each update whether the aim points at the current spirit bomb projectile, rewrites
 * SkillLocator.special to match, and draws a centre ring when the explode skill is affordable.
 */
using RoR2;
using UnityEngine;
using R2API;
using UnityEngine.Networking;
using System;
using Random = UnityEngine.Random;

namespace NS_Goku
{
    //ui and handling for goku ki bar. also popup text.
    public class KiBarUIHandler
    {
        /// <summary>
        /// Source of every ki value shown; when null, DrawGUI draws nothing.
        /// </summary>
        private KiHandler m_parent;
        //percentage of the width.height the bar takes up of the screen
        private float m_baseBarWidthPercent = 0.211f;
        private float m_baseBarHeightPercent = 0.025f;
        //anchor the thing to the somewhere of the screnn
        private float m_baseBarXPercent = 0.064f;
        private float m_baseBarYPercent = 0.95f;
        //text component of the bar
        private float m_baseTextSize = 14f;
        /// <summary>
        /// Background padding: the background rect starts 2.5 px above the bar and is this much
        /// taller, so it overhangs 2.5 px top and bottom and 5 px on each side.
        /// </summary>
        private float m_backgroundBarY = 5f;
        //calculated things & cache
        private Vector2 m_uiPosition = Vector2.zero;
        private Vector2 m_uiSize = Vector2.zero;

        public KiBarUIHandler(KiHandler parentKiHandler)
        {
            m_parent = parentKiHandler;
        }

        private void RecalculatePosition()
        {
            m_uiPosition = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_baseBarXPercent, m_baseBarYPercent));
        }

        private void RecalculateSize()
        {
            m_uiSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_baseBarWidthPercent, m_baseBarHeightPercent));
        }

        public void DrawGUI()
        {
            if (m_parent == null)
            {
                return;
            }

            if (!CharacterMainPlugin.ShowInGameUI)
            {
                return;
            }

            // Position and size are recomputed on every draw, so a change of resolution is picked
            // up on the next frame.
            RecalculateSize();
            RecalculatePosition();
            // The int casts truncate, so 49.9 of 100 ki shows as "49 / 100".
            string kiText = ((int)m_parent.GetCurrentKi()).ToString() + " / " + ((int)m_parent.GetMaxKi()).ToString();
            string bonus = "";
            // The bonus label appears only for a positive bonus; "n0" rounds to a whole number
            // with group separators, e.g. 1234.6 shows as "+1,235" in an English culture.
            if (m_parent.GetCachedBonusKi() > 0)
            {
                bonus += "+" + m_parent.GetCachedBonusKi().ToString("n0");
            }
            GUIContent kiTextContent = new GUIContent(kiText);
            GUI.DrawTexture(new Rect(m_uiPosition.x - 5f, (m_uiPosition.y - m_backgroundBarY) + 2.5f, m_uiSize.x + 10f, m_uiSize.y + m_backgroundBarY), Assets.KiBar_background.texture);
            // Strain ratio 0 gives a white tint and 1 gives pure red; a ratio of 0.75 gives (1,
            // 0.25, 0.25).
            float strainColorValue = 1 -  m_parent.GetComponent<TransformationHandler>().GetStrainRatio();
            Color newKiColor = new Color(1, strainColorValue, strainColorValue);
        
            // Fill width is the ki fraction of the full bar, e.g. 50 of 200 ki fills a quarter.
            GUI.DrawTexture(new Rect(m_uiPosition.x, m_uiPosition.y, m_uiSize.x * (m_parent.GetCurrentKi() / m_parent.GetMaxKi()), m_uiSize.y), Assets.KiBar.texture, ScaleMode.StretchToFill, false, 1, newKiColor, 0, 0);
            // At strain ratio 0.9 or above, the max-strain frame is drawn over the fill, on the
            // same rect as the background.
            if (strainColorValue <= .1f)
            {
                GUI.DrawTexture(new Rect(m_uiPosition.x - 5f, (m_uiPosition.y - m_backgroundBarY) + 2.5f, m_uiSize.x + 10f, m_uiSize.y + m_backgroundBarY), Assets.KiBar_MaxStrain.texture);     
            }
        
            // Text is drawn last so it sits on top of the textures; the right-aligned bonus box is
            // shifted 5 px left so it stays inside the bar's right edge.
            GUI.Box(new Rect(m_uiPosition.x, m_uiPosition.y, m_uiSize.x, m_uiSize.y), kiTextContent, CreateKiTextStyle());
            GUI.Box(new Rect(m_uiPosition.x - 5f, m_uiPosition.y, m_uiSize.x, m_uiSize.y), bonus, CreateKiBonusTextStyle());
        }

        /// <summary>
        /// Font size scales with screen width against the reference width: at twice the reference
        /// width, 14 becomes 28.
        /// </summary>
        private GUIStyle CreateKiTextStyle()
        {
            return new GUIStyle
            {
                alignment = TextAnchor.MiddleCenter,
                imagePosition = ImagePosition.TextOnly,
                fontStyle = FontStyle.Bold,
                richText = true,
                normal =
                {
                    textColor = Color.white
                },
                fontSize = Mathf.RoundToInt(m_baseTextSize * ((float)Screen.width / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.x))
            };
        }

        private GUIStyle CreateKiBonusTextStyle()
        {
            return new GUIStyle
            {
                alignment = TextAnchor.MiddleRight,
                imagePosition = ImagePosition.TextOnly,
                fontStyle = FontStyle.Bold,
                richText = true,
                normal =
                {
                    textColor = Color.white
                },
                fontSize = Mathf.RoundToInt(m_baseTextSize * ((float)Screen.width / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.x))
            };
        }
    }
    
    public class PopUpTextHandler : CharacterModComponent
    {
        private PopUpText m_currentPopUpText;
        private const float m_PopUpTextMaxLifetime = 6f;
        private float m_currentPopUpTextLifetime;

        /// <summary>
        /// Replaces any text currently shown and restarts the full 6 second lifetime.
        /// </summary>
        public void SetNewPopUpText(string newText)
        {
            m_currentPopUpText.TextToDisplay = newText;
            m_currentPopUpTextLifetime = m_PopUpTextMaxLifetime;
        }

        protected override void InternalUpdate()
        {
            if (!IsAuthority())
            {
                return;
            }
            // The clamp pins the countdown at exactly 0, so the equality check fires once and
            // clears the text; afterwards the outer check skips the countdown until new text is
            // set.
            if (m_currentPopUpTextLifetime > 0)
            {
                m_currentPopUpTextLifetime -= Time.deltaTime;
                m_currentPopUpTextLifetime = Mathf.Clamp(m_currentPopUpTextLifetime, 0, m_PopUpTextMaxLifetime);
                if (m_currentPopUpTextLifetime == 0)
                {
                    m_currentPopUpText.TextToDisplay = "";
                }
            }
        }

        public void OnGUI()
        {
            if (!IsAuthority())
            {
                return;
            }
            if (!string.IsNullOrEmpty(m_currentPopUpText.TextToDisplay))
            {
                Vector3 popUpTextUIPosition = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(.5f, .85f));
                // Alpha stays at 1 for the first 4 seconds, then falls linearly, e.g. 0.5 with 1
                // second left.
                float aValue = m_currentPopUpTextLifetime < 2f ? m_currentPopUpTextLifetime / 2f : 1f;
                // A 1x1 rect at half the screen width and 85% of its height, with MiddleCenter
                // alignment, centres the text on that point.
                GUI.Box(new Rect(x: popUpTextUIPosition.x, y: popUpTextUIPosition.y, width: 1f, height: 1f), m_currentPopUpText.TextToDisplay, CreatePopUpTextGUIStyle(aValue));
            }
        }

        private GUIStyle CreatePopUpTextGUIStyle(float alpha)
        {
            return new GUIStyle
            {
                alignment = TextAnchor.MiddleCenter,
                imagePosition = ImagePosition.TextOnly,
                fontStyle = FontStyle.Bold,
                richText = true,
                normal =
                {
                    textColor = new Color(1f, 1f, 1f, alpha)
                },
                fontSize = Mathf.RoundToInt(32f * ((float)Screen.width / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.x))
            };
        }
    }

    public class SpiritbombHandler : CharacterModComponent
    {
        [HideInInspector]
        public float m_latestScaleValue = 1f;
        //stuff for the ui ring.
        private Vector2 m_uiRingSize = new Vector2(40f, 40f);
        //actual spirit bomb time.
        public SpiritBombProjectile m_currentSpiritBombProjectile;
        /// <summary>
        /// The skill type this handler last installed, so SkillLocator.special is written only when
        /// accessibility changes rather than every frame.
        /// </summary>
        private SpiritBombSkillType m_currentSpiritBombSkillType;

        public void SetLatestScaleValue(float val)
        {
            m_latestScaleValue = val;
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void InternalUpdate()
        {
            if (!IsAuthority())
            {
                return;
            }
            if (IsSpiritBombAccessible())
            {
                if(m_currentSpiritBombSkillType != SpiritBombSkillType.EXPLODE)
                {
                    m_currentSpiritBombSkillType = SpiritBombSkillType.EXPLODE;
                    // Looks up the explode skill by name and installs it as the special.
                    GenericSkill genericSkill = GetComponent<SkillLocator>().FindSkill("Spirit Bomb Explode");
                    GetComponent<SkillLocator>().special = genericSkill;
                }              
            }
            else
            {
                if(m_currentSpiritBombSkillType != SpiritBombSkillType.CREATE)
                {
                    m_currentSpiritBombSkillType = SpiritBombSkillType.CREATE;
                    // Restores the skill from family index 3 only if the explode skill is still
                    // the special, leaving any other special in place.
                    if (GetComponent<SkillLocator>().special.skillDef.skillName == "Spirit Bomb Explode")
                    {
                        GenericSkill genericSkill = GetComponent<SkillLocator>().FindSkillByFamilyName(CharacterMainPlugin.CharacterFamilyNames[3]);
                        GetComponent<SkillLocator>().special = genericSkill;
                    }
                }
            }
        }

        //checks whether the user is looking at a spirit bomb that still has enough lifetime left
        public bool IsSpiritBombAccessible()
        {
            bool result = false;
            if (!hasAuthority)
            {
                return result;
            }
            if (m_currentSpiritBombProjectile != null)
            {
                // A dot product above 0.9 means the bomb lies within about 25.8 degrees of the aim
                // direction.
                float dotProductCutOff = .9f;
                Transform userTransform = transform.root;
                Vector3 currentAimDirection = GetCharacterBody().inputBank.GetAimRay().direction.normalized;
                // The direction is measured from the root transform's position, not from the aim
                // ray's origin.
                Vector3 dirToSpiritBomb = (m_currentSpiritBombProjectile.transform.position - userTransform.position).normalized;
                float dotProduct = Vector3.Dot(currentAimDirection, dirToSpiritBomb);
                if(dotProduct > dotProductCutOff)
                {
                    result = true;
                }
                // Checked after the aim test, so a bomb at or below the minimum lifetime is never
                // accessible, however well it is aimed at.
                if(m_currentSpiritBombProjectile.GetLifeTime() <= SpiritbombExplodeSkill.minTimeRequired)
                {
                    result = false;
                }
            }
            return result;
        }

        public void OnGUI()
        {
            if (!hasAuthority)
            {
                return;
            }
            if (!CharacterMainPlugin.ShowInGameUI)
            {
                return;
            }
            GenericSkill currentSkill = GetComponent<SkillLocator>().special;
            CharacterModSkillDef currentSpecialSkill = currentSkill.skillDef as CharacterModSkillDef;
            // The ring shows only while the explode skill is the special and current ki is
            // strictly greater than its cost, which is scaled by the skill's cooldownScale.
            if (currentSpecialSkill != null && currentSpecialSkill.skillName == "Spirit Bomb Explode" && GetComponent<KiHandler>().GetCurrentKi() > CharacterModSkillDef.GetCalculatedKiCostToExecute(currentSpecialSkill.BaseKiCostToExecute, currentSkill.cooldownScale))
            {
                // Screen.width / 2 is integer division, so on a 1921 px wide screen the 40 px ring
                // starts at 960 - 20 = 940.
                GUI.DrawTexture(new Rect(Screen.width / 2 - m_uiRingSize.x / 2, Screen.height / 2 - m_uiRingSize.y / 2, m_uiRingSize.x, m_uiRingSize.y), Assets.Ring.texture, ScaleMode.StretchToFill, true, 1f, Color.cyan, 0f, 0f);
            }
        }
    }
}
