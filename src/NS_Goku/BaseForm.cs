/*
 * Sets up the untransformed main form: no ki drain, no start or looping aura, no aura sound, the
 * base body skin and normal hair, and it marks the form as available.
 */
using UnityEngine;

namespace NS_Goku
{
	public class BaseForm : MainTransformationState
	{
		public override void InitTransformation()
		{
			base.InitTransformation();
			m_transformationType = ETransformationType.MAIN;
			m_name = "Base Form";
			m_isBaseForm = true;
			m_kiDrain = 0f;
			m_startAura = null;
			m_loopingAura = null;
            m_bodySkinOverride = Assets.GokuSkin_Base;
            m_hairIndex = EHairIndex.NORMAL;
            m_auraSoundID = 0u;
            RuntimeValues.IsAvailable = true;
		}
	}
}
