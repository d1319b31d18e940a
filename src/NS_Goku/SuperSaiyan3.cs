/*
 * Third Super Saiyan tier, the only one here using SSJ3 hair. Its ki drain of 17, unlock at power
 * level 1000000, strain of 2.2, charge modifier of 1.9 and 225% damage and armour bonuses all
 * exceed Super Saiyan 2's values.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
	public class SuperSaiyan3 : MainTransformationState
	{
		public override void InitTransformation()
		{
			base.InitTransformation();
            m_transformationType = ETransformationType.MAIN;
            m_name = "Super Saiyan 3";
            m_kiDrain = 17f;
            m_startAura = Assets.AuraStart_SSJ_FX;
            m_loopingAura = Assets.Aura_SSJ3_FX;
            m_hairIndex = EHairIndex.SSJ3;
            m_bodySkinOverride = Assets.GokuSkin_SSJ;
            m_auraSoundID = Sounds.aura_ssj3;
            m_textColor = Color.yellow;
            m_powerLevelRequirementToUnlock = 1000000;
            m_strainMult = 2.2f;
            m_damagePercentBonus = KingUtil.PercentToMult(225);
            m_chargeMultMod = 1.9f;
            m_armorPercentBonus = KingUtil.PercentToMult(225);
		}
	}
}
