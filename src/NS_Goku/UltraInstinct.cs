/*
 * Ultra Instinct has no ki drain and no start aura, only a looping one, and puts UI hair on the
 * base skin while reusing the Blue aura sound. It unlocks at power level 2000000, with the highest
 * strain here (4) and Blue's 450% bonuses and 2.5 charge modifier.
 */
using UnityEngine;

namespace NS_Goku
{
	public class UltraInstinct : MainTransformationState
	{
		public override void InitTransformation()
		{
			base.InitTransformation();
            m_transformationType = ETransformationType.MAIN;
            m_name = "Ultra Instinct";
            m_kiDrain = 0;
            m_startAura = null;
            m_loopingAura = Assets.Aura_UI_FX;
            m_hairIndex = EHairIndex.UI;
            m_bodySkinOverride = Assets.GokuSkin_Base;
            m_auraSoundID = Sounds.aura_ssb;
            m_powerLevelRequirementToUnlock = 2000000;
            m_strainMult = 4f;
            m_damagePercentBonus = KingUtil.PercentToMult(450);
            m_chargeMultMod = 2.5f;
            m_armorPercentBonus = KingUtil.PercentToMult(450);
		}
	}
}
