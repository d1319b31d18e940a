/*
 * Holds the look, unlock and stat settings for main forms: hair and eye materials, colours, unlock
 * power level, strain, cutscene data, and armor and regen bonuses. Field initializers supply
 * defaults that run before the base constructor calls InitTransformation, so a form's
 * InitTransformation can replace them. The armor and regen bonuses are added to the bonus stat
 * bundle alongside the base damage bonus.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
	//main transformation
	public abstract class MainTransformationState : TransformationState
	{
		protected EHairIndex m_hairIndex;
		/// <summary>
		/// Default hair and eye materials for forms that do not assign their own.
		/// </summary>
		protected Material m_ssjhairMaterialOverride = Assets.SSJ_Yellow;
		protected Material m_masteredHairMaterialOverride;
		protected Material m_eyeMaterial = Assets.Eye_Black;
		protected Color m_textColor = Color.white;
		protected Color m_kiChargeColor = Color.white;
		protected float m_powerLevelRequirementToUnlock;
		/// <summary>
		/// Neutral default of 1, which forms replace with their own factor.
		/// </summary>
		protected float m_strainMult = 1f;
		protected bool m_isUltraInstinct;
		protected bool m_hasCutscene;
		protected string m_uniqueSkillName = "None";
		protected GameObject m_cutsceneStartAura;
		protected uint m_cutsceneStartSoundID;
		protected uint m_firstTimeTransformSoundID;
		protected float m_armorPercentBonus;
		protected float m_healthRegenPercentBonus;
		/// <summary>
		/// Does not call a base version; sets type MAIN and the standard start sound before the
		/// concrete form overrides fields.
		/// </summary>
		public override void InitTransformation()
		{
			m_transformationType = ETransformationType.MAIN;
			m_startSoundID = Sounds.transformation;
		}
		//----------------------------------------------------GETTERS--------------
		public EHairIndex GetHairIndex()
		{
			return m_hairIndex;
		}
		public Material GetSSJHairMaterialOverride()
		{
			return m_ssjhairMaterialOverride;
		}
		public Material GetEyeMaterial()
		{
			return m_eyeMaterial;
		}
		public Material GetMasteredHairMaterialOverride()
		{
			return m_masteredHairMaterialOverride;
		}
		public Color GetTextColor()
		{
			return m_textColor;
		}
		public Color GetKiChargeColor()
		{
			return m_kiChargeColor;
		}
		public float GetPowerLevelRequirementToUnlock()
		{
			return m_powerLevelRequirementToUnlock;
		}
		public float GetStrainMult()
		{
			return m_strainMult;
		}
		public float GetArmorPercentBonus()
		{
			return m_armorPercentBonus;
		}
		public float GetHealthRegenPercentBonus()
		{
			return m_healthRegenPercentBonus;
		}
		public bool IsUltraInstinct()
		{
			return m_isUltraInstinct;
		}
		public bool HasCutscene()
		{
			return m_hasCutscene;
		}
		public GameObject GetCutsceneStartAura()
		{
			return m_cutsceneStartAura;
		}
		public uint GetCutsceneStartSoundID()
		{
			return m_cutsceneStartSoundID;
		}
		public uint GetFirstTimeTransformSoundID()
		{
			return m_firstTimeTransformSoundID;
		}
		public string GetUniqueSkillName()
		{
			return m_uniqueSkillName;
		}
		/// <summary>
		/// The bundle is named from the MAIN type, so every main form produces the same bundle
		/// name, holding damage, armor and regen.
		/// </summary>
		public override BonusStatBundle GenerateBonusStatBundle()
		{
			BonusStatBundle bsb = base.GenerateBonusStatBundle();
			bsb.AddBonusStat("armor", true, GetArmorPercentBonus());
			bsb.AddBonusStat("regen", true, GetHealthRegenPercentBonus());
			return bsb;
		}
	}
}
