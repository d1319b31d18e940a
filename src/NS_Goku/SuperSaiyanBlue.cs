/*
 * Super Saiyan Blue has the highest ki drain here (35) and the highest power-level requirement
 * (20000000). It adds a blue hair material override with cyan text and bonuses from 450%, yet its
 * strain of 1.9 is below Super Saiyan 3's 2.2.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
	public class SuperSaiyanBlue : MainTransformationState
	{
		public override void InitTransformation()
		{
			base.InitTransformation();
			m_transformationType = ETransformationType.MAIN;
			m_name = "Super Saiyan Blue";
			m_kiDrain = 35f;
			m_startAura = Assets.AuraStart_SSB_FX;
			m_loopingAura = Assets.Aura_SSB_FX;
			m_hairIndex = EHairIndex.SSJ;
			m_bodySkinOverride = Assets.GokuSkin_SSB;
			m_auraSoundID = Sounds.aura_ssb;
            m_ssjhairMaterialOverride = Assets.SSB_Blue;
            m_textColor = Color.cyan;
            m_powerLevelRequirementToUnlock = 20000000;
            m_strainMult = 1.9f;
            m_damagePercentBonus = KingUtil.PercentToMult(450);
            m_chargeMultMod = 2.5f;
            m_armorPercentBonus = KingUtil.PercentToMult(450);
		}
	}
}
