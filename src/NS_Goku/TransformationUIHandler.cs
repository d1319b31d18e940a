/*
 * Draws the in-run HUD for the current main transformation: its name and power level in the form's
 * text colour over a background strip, an icon above it when the next main form is available or
 * when no next form remains, and two small squares for mastered and perfected on forms that are
 * not the base form. DrawGUI uses IMGUI calls, so it must be called from an OnGUI pass each frame.
 * It draws nothing when the in-game UI option is off, when the parent handler is null, or when the
 * current main state is not a MainTransformationState.
 */
using UnityEngine;

namespace NS_Goku
{
    //In-run transformation HUD, drawn with IMGUI beside the Ki bar
    public class TransformationUIHandler
    {
        private TransformationHandler m_parent;
        //anchor the thing above the ki bar
        private float m_baseXPercent = 0.064f;
        private float m_baseYPercent = 0.9f;
        private float m_baseTextSize = 14f;

        public TransformationUIHandler(TransformationHandler parentTransformationHandler)
        {
            m_parent = parentTransformationHandler;
        }

        public void DrawGUI()
        {
            if (m_parent == null || !CharacterMainPlugin.ShowInGameUI)
            {
                return;
            }

            MainTransformationState currentForm = m_parent.GetCurrentTransformationState(ETransformationType.MAIN) as MainTransformationState;
            if (currentForm == null)
            {
                return;
            }

            Vector2 position = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_baseXPercent, m_baseYPercent));

            //current form in its colour, with the power level
            GUI.DrawTexture(new Rect(position.x - 5f, position.y, 280f, 25f), Assets.TransformationText_background.texture);
            GUI.Label(new Rect(position.x, position.y, 270f, 25f), currentForm.GetName() + " - Power Level: " + m_parent.GetPowerLevel().ToString("n0"), CreateFormTextStyle(currentForm.GetTextColor()));

            //above it: next form ready to go, or the last form reached
            if (m_parent.GetCurrentNextMainTransformation() == null)
            {
                // No icon is drawn when a next form exists but is not yet available.
                GUI.DrawTexture(new Rect(position.x, position.y - 30f, 25f, 25f), Assets.Transformation_MaxReached.texture);
            }
            else if (m_parent.IsCurrentNextMainTransformationAvailable())
            {
                GUI.DrawTexture(new Rect(position.x, position.y - 30f, 25f, 25f), Assets.Transformation_Available.texture);
            }

            //mastery, one square for mastered and one for perfected
            if (!currentForm.IsBaseForm())
            {
                GUI.DrawTexture(new Rect(position.x + 30f, position.y - 25f, 15f, 15f), (currentForm.RuntimeValues.IsMastered ? Assets.Square_background_filled : Assets.Square_background).texture);
                GUI.DrawTexture(new Rect(position.x + 50f, position.y - 25f, 15f, 15f), (currentForm.RuntimeValues.IsPerfected ? Assets.Square_background_filled : Assets.Square_background).texture);
            }
        }

        /// <summary>
        /// The font size scales with screen width against REFERENCE_WIDTH_HEIGHT.x. For example,
        /// with a reference width of 1920, a 3840-wide screen turns the base 14 into 28 after
        /// rounding. A new style is built on every draw.
        /// </summary>
        private GUIStyle CreateFormTextStyle(Color textColor)
        {
            return new GUIStyle
            {
                alignment = TextAnchor.MiddleCenter,
                fontStyle = FontStyle.Bold,
                normal =
                {
                    textColor = textColor
                },
                fontSize = Mathf.RoundToInt(m_baseTextSize * ((float)Screen.width / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.x))
            };
        }
    }
}
