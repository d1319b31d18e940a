/*
 * Middle Kaioken level, sitting between plain Kaioken and x10 on every value: a 0.5 green-and-blue
 * tint, bonuses from 45% and 60%, a charge modifier of 1.25, and 2.5 strain per second.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
	public class KaiokenX3 : KaiokenTransformationState
	{
		public override void InitTransformation()
		{
			base.InitTransformation();
			m_transformationType = ETransformationType.KAIOKEN;
			m_name = "Kaioken x3";
			m_kiDrain = 0f;
			m_startAura = Assets.AuraStart_KK_FX;
			m_loopingAura = Assets.Aura_KKX3_FX;
			m_skinColourOverride = new Color(1f, 0.5f, 0.5f);
			m_auraSoundID = 0u;
            m_damagePercentBonus = KingUtil.PercentToMult(45);
            m_chargeMultMod = 1.25f;
			m_attackSpeedPercentBonus = KingUtil.PercentToMult(60);
            m_moveSpeedPercentBonus = KingUtil.PercentToMult(45);
            m_strainPerSecond = 2.5f;
		}
	}
}
