/*
 * Adds the kaioken tier stats: red skin tint, attack and move speed bonuses, and strain per
 * second, which feed the kaioken bonus bundle.
 */
using RoR2;
using UnityEngine;
namespace NS_Goku
{
	public abstract class KaiokenTransformationState : TransformationState
	{
		protected float m_skinColourRedIntensity;
		protected float m_attackSpeedPercentBonus;
		protected float m_moveSpeedPercentBonus;
		protected float m_strainPerSecond;
		/// <summary>
		/// Does not call a base version; it sets type KAIOKEN, a default start sound and zero ki
		/// drain, which tiers may then override.
		/// </summary>
		public override void InitTransformation()
		{
			m_transformationType = ETransformationType.KAIOKEN;
			m_startSoundID = Sounds.aura_kaioken_start;
			m_kiDrain = 0;
		}
		public float GetSkinColourRedIntensity()
		{
			return m_skinColourRedIntensity;
		}
		public float GetAttackSpeedPercentBonus()
		{
			return m_attackSpeedPercentBonus;
		}
		public float GetMoveSpeedPercentBonus()
		{
			return m_moveSpeedPercentBonus;
		}
		public float GetStrainPerSecond()
		{
			return m_strainPerSecond;
		}
		/// <summary>
		/// Starts from the base bundle, which already holds the damage bonus, then adds the two
		/// speed bonuses under the KAIOKEN bundle name.
		/// </summary>
		public override BonusStatBundle GenerateBonusStatBundle()
		{
			BonusStatBundle bsb = base.GenerateBonusStatBundle();
			bsb.AddBonusStat("attackSpeed", true, GetAttackSpeedPercentBonus());
			bsb.AddBonusStat("moveSpeed", true, GetMoveSpeedPercentBonus());
			return bsb;
		}
	}
}
