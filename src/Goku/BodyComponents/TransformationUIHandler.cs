using UnityEngine;

namespace NS_Goku
{
    //In-run transformation HUD, drawn with IMGUI beside the Ki bar
    public class TransformationUIHandler
    {
        private TransformationHandler m_parent;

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

            TransformationState currentForm = m_parent.GetCurrentTransformationState(ETransformationType.MAIN);
            string formName = currentForm != null ? currentForm.GetName() : "";
            GUI.Label(new Rect(CharacterMainPlugin.GetScreenSizeScaledX(0.064f), CharacterMainPlugin.GetScreenSizeScaledY(0.9f), 400f, 25f), formName + " - Power Level: " + m_parent.GetPowerLevel().ToString("n0"));
        }
    }
}
