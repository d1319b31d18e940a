/*
 * Draws a skin picker for the loadout tab on character select. CheckDrawSkinSelectionUI shows it
 * only when the plugin's ShowSkinSelectionUI flag is set and the selected header index equals
 * SKINS, and runs the start or end hook whenever that result changes. Its return value tells the
 * caller whether to call DrawSkinSelectionUI. That method draws a "Skins" title box and one
 * numbered button per skin, sized from screen fractions. Clicking a button sets
 * CharacterModelSwap's current skin ID.
 */
using System;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UnityEngine;

using On.RoR2.Networking;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using RoR2.Skills;

namespace NS_Goku {
    //Character select header index of the Loadout tab, where the skin selection shows
    public enum CHeaderSectionIDs {
        SKINS = 2
    }

    public class SkinSelectionUI {
        private bool m_isCurrentlyDisplaying = false;

        private Vector2 m_skinSelectorScaledPosition = Vector2.zero;
        private Vector2 m_skinSelectorScaledSize = Vector2.zero;
        private Vector2 m_skinElementScaledSize = Vector2.zero;

        /// <summary>
        /// Set by the caller to the selected header index; only the value 2 (SKINS) shows the
        /// picker.
        /// </summary>
        public int m_currentlySelectedHeaderIdx = 0;

        public bool CheckDrawSkinSelectionUI() {
            bool checkDisplay = CharacterMainPlugin.ShowSkinSelectionUI && m_currentlySelectedHeaderIdx == (int)CHeaderSectionIDs.SKINS;

            // The hooks fire only on a change, not on every call.
            if (m_isCurrentlyDisplaying != checkDisplay) {
                m_isCurrentlyDisplaying = checkDisplay;

                if (m_isCurrentlyDisplaying) {
                    OnStartDisplaying();
                }
                else {
                    OnEndDisplaying();
                }
            }

            return checkDisplay;
        }

        public void OnStartDisplaying() {
        }
        public void OnEndDisplaying() {
        }

        public void DrawSkinSelectionUI() {

            // The title box is placed and sized from screen fractions passed to
            // GetScreenSizeScaled: position 0.055 by 0.67, size 0.065 by 0.05.
            m_skinSelectorScaledPosition = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(0.055f, 0.67f));
            m_skinSelectorScaledSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(0.065f, 0.05f));

            m_skinElementScaledSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(0.028f, 0f));
            // Height is copied from the scaled width, so each skin button is square.
            m_skinElementScaledSize.y = m_skinElementScaledSize.x;

            GUI.Box(new Rect(m_skinSelectorScaledPosition, m_skinSelectorScaledSize), "Skins", CreateSkinRowTitleGUIStyle());

            for (int i = 0; i < CharacterModelSwap.NUM_SKINS; i++) {
                // Button i sits right of the title box, i button widths along: for i = 2, x is the
                // box's x plus its width plus two button widths. The selected skin gets the
                // highlighted style.
                if (GUI.Button(new Rect(m_skinSelectorScaledPosition.x + m_skinSelectorScaledSize.x + (m_skinElementScaledSize.x * i), m_skinSelectorScaledPosition.y, m_skinElementScaledSize.x, m_skinElementScaledSize.y), i.ToString(), CreateSkinRowElementGUIStyle(CharacterModelSwap.GetStaticCurrentSkinID() == i))) {
                    CharacterModelSwap.SetCurrentSkinID(i);
                }
            }
        }


        private GUIStyle CreateSkinRowTitleGUIStyle() {
            return new GUIStyle(GUI.skin.box) {
                alignment = TextAnchor.MiddleCenter,
                imagePosition = ImagePosition.TextOnly,
                fontStyle = FontStyle.Bold,
                richText = true,
                normal = { textColor = CustomColors.Blue },
                fontSize = Mathf.RoundToInt(14f * (Screen.width / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.x))
            };
        }
        private GUIStyle CreateSkinRowElementGUIStyle(bool isSelected) {
            var output = new GUIStyle(GUI.skin.button) {
                alignment = TextAnchor.MiddleCenter,
                imagePosition = ImagePosition.TextOnly,
                fontStyle = FontStyle.Bold,
                richText = true,
                normal = { textColor = Color.white },
                fontSize = Mathf.RoundToInt(14f * (Screen.width / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.x)),
            };

            // The selected skin is shown in yellow, both normally and on hover.
            if (isSelected) {
                output.normal.textColor = Color.yellow;
                output.hover.textColor = Color.yellow;
            }

            return output;
        }
    }
}
