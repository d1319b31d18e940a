/*
 * Super Saiyan God keeps normal hair but uses its own skin and a red hair material override with
 * red text. It has ki drain 26, unlocks at power level 5000000, and has strain 2.5, charge
 * modifier 2.15 and bonuses from 300%.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
	public class SuperSaiyanGod : MainTransformationState
	{
		public override void InitTransformation()
		{
			base.InitTransformation();
            m_transformationType = ETransformationType.MAIN;
            m_name = "Super Saiyan God";
            m_strainMult = 2.5f;
            m_damagePercentBonus = KingUtil.PercentToMult(300);
            m_chargeMultMod = 2.15f;
            m_armorPercentBonus = KingUtil.PercentToMult(300);
            m_kiDrain = 26f;
            m_startAura = Assets.AuraStart_SSG_FX;
            m_loopingAura = Assets.Aura_SSG_FX;
            m_hairIndex = EHairIndex.NORMAL;
            m_bodySkinOverride = Assets.GokuSkin_SSG;
            m_auraSoundID = Sounds.aura_ssg;
            m_ssjhairMaterialOverride = Assets.SSG_Red;
            m_textColor = Color.red;
            m_powerLevelRequirementToUnlock = 5000000;
		}
	}
}
