/*
 * First Kaioken level: a light red skin tint, the Kaioken auras, no ki drain, bonuses built from
 * 20% damage and move speed and 30% attack speed, a charge modifier of 1.1, and 1 strain per
 * second.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
	public class Kaioken : KaiokenTransformationState
	{
		public override void InitTransformation()
		{
			base.InitTransformation();
			m_transformationType = ETransformationType.KAIOKEN;
			m_name = "Kaioken";
			m_kiDrain = 0f;
			m_startAura = Assets.AuraStart_KK_FX;
			m_loopingAura = Assets.Aura_KK_FX;
			m_skinColourOverride = new Color(1f, 0.7f, 0.7f);
			m_auraSoundID = 0u;
			m_damagePercentBonus = KingUtil.PercentToMult(20);
			m_chargeMultMod = 1.1f;
			m_attackSpeedPercentBonus = KingUtil.PercentToMult(30);
			m_moveSpeedPercentBonus = KingUtil.PercentToMult(20);
			m_strainPerSecond = 1f;
		}
	}
}
