/*
 * First Super Saiyan tier: 5 ki drain, SSJ hair and skin, and yellow text. It unlocks at power
 * level 9000, with strain multiplier 1.4, charge modifier 1.3, and damage and armour bonuses built
 * from 50%.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
	public class SuperSaiyan : MainTransformationState
	{
		public override void InitTransformation()
		{
			base.InitTransformation();
			m_transformationType = ETransformationType.MAIN;
			m_name = "Super Saiyan";
			m_kiDrain = 5f;
			m_startAura = Assets.AuraStart_SSJ_FX;
			m_loopingAura = Assets.Aura_SSJ_FX;
			m_hairIndex = EHairIndex.SSJ;
			m_bodySkinOverride = Assets.GokuSkin_SSJ;
			m_auraSoundID = Sounds.aura_ssj;
            m_textColor = Color.yellow;
            m_powerLevelRequirementToUnlock = 9000;
            m_strainMult = 1.4f;
            m_damagePercentBonus = KingUtil.PercentToMult(50);
            m_chargeMultMod = 1.3f;
            m_armorPercentBonus = KingUtil.PercentToMult(50);
		}
	}
}
