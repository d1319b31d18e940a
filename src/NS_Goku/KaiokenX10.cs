/*
 * Strongest Kaioken level here, with the deepest red tint and its own looping aura. It has bonuses
 * from 80% damage and move speed and 90% attack speed, a charge modifier of 1.4, and 5 strain per
 * second, five times that of plain Kaioken.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
	public class KaiokenX10 : KaiokenTransformationState
	{
		public override void InitTransformation()
		{
			base.InitTransformation();
			m_transformationType = ETransformationType.KAIOKEN;
			m_name = "Kaioken x10";
			m_kiDrain = 0f;
			m_startAura = Assets.AuraStart_KK_FX;
			m_loopingAura = Assets.Aura_KKX10_FX;
			m_skinColourOverride = new Color(1f, 0.25f, 0.25f);
			m_auraSoundID = 0u;
            m_damagePercentBonus = KingUtil.PercentToMult(80);
            m_chargeMultMod = 1.4f;
			m_attackSpeedPercentBonus = KingUtil.PercentToMult(90);
            m_moveSpeedPercentBonus = KingUtil.PercentToMult(80);
            m_strainPerSecond = 5f;
		}
	}
}
