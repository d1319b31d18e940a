/*
 * The Kaioken slot's off setting, named "None" and flagged as a base form.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
	public class Kaioken_None : KaiokenTransformationState
	{
		public override void InitTransformation()
		{
			base.InitTransformation();
			m_transformationType = ETransformationType.KAIOKEN;
			m_name = "None";
			m_isBaseForm = true;
		}
	}
}
