/*
 * Base for every transformation form: holds the shared name, effects, sounds, ki drain, damage and
 * charge values, plus per-run usage values. The constructor calls the abstract InitTransformation,
 * so a subclass configures itself as soon as it is created. GenerateBonusStatBundle names a bundle
 * after the transformation type and adds damage, and subclasses extend it with their own stats. Ki
 * drain is scaled by mastery state.
 */
using RoR2;
using UnityEngine;
using static RoR2.CharacterBody;

namespace NS_Goku
{
	public enum ETransformationType
	{
		MAIN,
		KAIOKEN,
		MAX_COUNT
	}

	public abstract class TransformationState
	{
		/// <summary>
		/// If an InitTransformation never sets the type, it stays MAX_COUNT and the bundle name
		/// becomes TRANSFORMATION_MAX_COUNT_BONUS.
		/// </summary>
		protected ETransformationType m_transformationType = ETransformationType.MAX_COUNT;
		protected string m_name = "MISSING TRANSFORMATION NAME";
		protected string m_abbr = "MISSING";
		protected bool m_isBaseForm;
		protected float m_kiDrain;
		protected GameObject m_startAura;
		protected GameObject m_loopingAura;
		protected uint m_auraSoundID;
		protected uint m_startSoundID;
		protected float m_damagePercentBonus;
		protected float m_chargeMultMod = 1f;

		#region WhereRunTimeValuesAndMasterPerfectedAreInPrototyper
		/// <summary>
		/// A public struct field, so callers must update it through this field for the changes to
		/// persist.
		/// </summary>
		public RuntimeTransformationValues RuntimeValues;
		#endregion

		public abstract void InitTransformation();
		/// <summary>
		/// Calls the override before any subclass constructor body runs, although subclass field
		/// initializers have already run.
		/// </summary>
		protected TransformationState()
		{
			InitTransformation();
		}

		public ETransformationType GetTransformationType()
		{
			return m_transformationType;
		}

		public string GetName()
		{
			return m_name;
		}
		public string GetAbbreviation()
		{
			return m_abbr;
		}
		public bool IsBaseForm()
		{
			return m_isBaseForm;
		}
		public float GetKiDrain()
		{
			return m_kiDrain;
		}
		public GameObject GetStartAura()
		{
			return m_startAura;
		}
		public GameObject GetLoopingAura()
		{
			return m_loopingAura;
		}
		public uint GetAuraSoundID()
		{
			return m_auraSoundID;
		}
		public uint GetStartSoundID()
		{
			return m_startSoundID;
		}
		public float GetDamagePercentBonus()
		{
			return m_damagePercentBonus;
		}
		public float GetChargeMultMod()
		{
			return m_chargeMultMod;
		}
		public string GetTransformationBonusStatBundleName()
		{
			// The enum name gives TRANSFORMATION_MAIN_BONUS or TRANSFORMATION_KAIOKEN_BONUS, so
			// every form of one type shares a bundle name.
			return "TRANSFORMATION_" + this.GetTransformationType().ToString() + "_BONUS";
		}
		public virtual BonusStatBundle GenerateBonusStatBundle()
		{
			BonusStatBundle bsb = new BonusStatBundle(GetTransformationBonusStatBundleName());
			bsb.AddBonusStat("damage", true, GetDamagePercentBonus());
			return bsb;
		}
		/// <summary>
		/// Perfected takes precedence over mastered: a drain of 52 gives 13 when perfected, 36.4
		/// when only mastered, and 52 otherwise.
		/// </summary>
		public float GetKiDrainWithMastery()
		{
			float kiDrain = m_kiDrain;
			if (RuntimeValues.IsPerfected)
			{
				kiDrain *= 0.25f;
			}
			else if (RuntimeValues.IsMastered)
			{
				kiDrain *= 0.7f;
			}
			return kiDrain;
		}
	}
}
