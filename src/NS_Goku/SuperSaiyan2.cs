/*
 * Second Super Saiyan tier, with its own looping aura and sound on SSJ hair and skin. It has 9 ki
 * drain and unlocks at power level 100000, with strain 1.7, charge modifier 1.6, and damage and
 * armour bonuses from 125%.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
	public class SuperSaiyan2 : MainTransformationState
	{
		public override void InitTransformation()
		{
			base.InitTransformation();
			m_transformationType = ETransformationType.MAIN;
			m_name = "Super Saiyan 2";
			m_kiDrain = 9f;
			m_startAura = Assets.AuraStart_SSJ_FX;
			m_loopingAura = Assets.Aura_SSJ2_FX;
			m_hairIndex = EHairIndex.SSJ;
			m_bodySkinOverride = Assets.GokuSkin_SSJ;
			m_auraSoundID = Sounds.aura_ssj2;
            m_textColor = Color.yellow;
            m_powerLevelRequirementToUnlock = 100000;
            m_strainMult = 1.7f;
            m_damagePercentBonus = KingUtil.PercentToMult(125);
            m_chargeMultMod = 1.6f;
            m_armorPercentBonus = KingUtil.PercentToMult(125);
		}
	}
}
