/*
 * Adds percentage and flat stat bonuses, grouped into named bundles, on top of the game's own stat
 * calculation for the body this component is attached to. Callers add or remove bundles, and each
 * change forces a stat recalculation. A hook on CharacterBody.RecalculateStats first lets the game
 * compute the base values. It then scales each stat by the summed percent bonuses and adds the
 * summed flat ones. Finally it asks the TransformationHandler and KiHandler to recompute their
 * maximums from the new stats, and a debug overlay lists the active bundles and skill values.
 */
using System.Collections.Generic;
using R2API;
using R2API.Utils;
using RoR2;
using UnityEngine;

namespace NS_Goku
{
    public class BonusStatHandler : CharacterModComponent
    {
        /// <summary>
        /// Active bundles in insertion order; the same UniqueID may appear more than once because
        /// adding does not check for duplicates.
        /// </summary>
        private List<BonusStatBundle> m_bonusStatBundles = new List<BonusStatBundle>();

        public void AddBonusStatBundle(BonusStatBundle newBSB)
        {
            m_bonusStatBundles.Add(newBSB);
            // Recalculates immediately so the new bonus takes effect without waiting for the
            // game's next recalculation.
            ForceRecalculateStats();
        }

        public void RemoveBonusStatBundle(in string uniqueID)
        {
            // Only the first bundle with a matching ID is removed; any later duplicates stay
            // active.
            int idx = -1;
            for (int i = 0; i < m_bonusStatBundles.Count; i++) {
                if (m_bonusStatBundles[i].UniqueID == uniqueID) {
                    idx = i;
                    break;
                }
            }

            if (idx != -1)
                m_bonusStatBundles.RemoveAt(idx);

            // Runs even when no bundle matched, which is harmless because it simply recalculates
            // the unchanged stats.
            ForceRecalculateStats();
        }

        /// <summary>
        /// Sums one stat across all bundles, counting only entries whose percent flag matches; with
        /// no bundles the result is 0.
        /// </summary>
        public float GetTotalBonusStatValue(string statName, bool percent)
        {
            float totalValue = 0;
            foreach (BonusStatBundle cBSB in m_bonusStatBundles)
            {
                totalValue += cBSB.GetBonusStatValue(statName, percent);
            }
            return totalValue;
        }

        protected override void Awake()
        {
            base.Awake();
            // The hook is static and fires for every CharacterBody in the game, so each instance
            // subscribes on Awake and must unsubscribe in OnDestroy.
            On.RoR2.CharacterBody.RecalculateStats += RecalculateStats_Hook;
        }

        private void OnDestroy()
        {
            On.RoR2.CharacterBody.RecalculateStats -= RecalculateStats_Hook;
        }

        void OnGUI()
        {
            if (CharacterMainPlugin.DEBUG_MODE && CharacterMainPlugin.DEBUG_DISPLAY)
            {
                
                GUI.Box(new Rect(50, Screen.height/2, 200, 30), "Current Bonus Stat Bundles");

                // Each bundle gets a 30-pixel row below the header, with its stats laid out to the
                // right in 200-pixel columns: x = 250 + 200 × b.
                for (int i = 0; i < m_bonusStatBundles.Count; i++)
                {
                    GUI.Box(new Rect(50, Screen.height / 2 + 30 + 30 * i, 200, 30), m_bonusStatBundles[i].UniqueID);
                    for (int b = 0; b < m_bonusStatBundles[i].GetBonusStatsCount(); b++)
                    {
                        GUI.Box(new Rect(250+200*b, Screen.height / 2 + 30 + 30 * i, 200, 30), m_bonusStatBundles[i].GetBonusStat(b).StatName + ": " + m_bonusStatBundles[i].GetBonusStat(b).Value.ToString());
                    }
                }


                GUI.Box(new Rect(50, 80, 200, 30), "Skill Info");
                int idx = 0;
                foreach (GenericSkill cGS in transform.GetComponents<GenericSkill>())
                {
                    CharacterModSkillDef cCMSD = (cGS.skillDef as CharacterModSkillDef);
                    if (cCMSD != null)
                    {
                        GUI.Box(new Rect(50, 110 + 30 * idx, 400, 30), "maxStock: " + cGS.maxStock.ToString() + " | cooldownScale: " + cGS.cooldownScale.ToString() + " | FinalKiCost: " + CharacterModSkillDef.GetCalculatedKiCostToExecute(cCMSD.BaseKiCostToExecute, cGS.cooldownScale).ToString());
                    }
                    // The index advances for every GenericSkill, including skills of other types,
                    // so rows stay aligned with skill slots and leave gaps.
                    idx++;
                }
            }
        }


        public void ForceRecalculateStats()
        {
            if (GetCharacterBody())
                GetCharacterBody().RecalculateStats();
        }

        private void RecalculateStats_Hook(On.RoR2.CharacterBody.orig_RecalculateStats orig, CharacterBody self)
        {
            // The original calculation must run first so the bonuses below scale the game's
            // freshly computed values rather than stale ones.
            orig.Invoke(self);
            if (!IsAuthority())
                return;

            if (GetCharacterBody() == null)
                return;

            if (self == null)
                return;

            // If either handler is missing, the method returns early and the body keeps the game's
            // unmodified stats.
            TransformationHandler cTH = GetComponent<TransformationHandler>();
            if (cTH == null)
                return;

            KiHandler cKH = GetComponent<KiHandler>();
            if (cKH == null)
                return;
            
            // Because the hook sees every body, only the body this component owns is modified.
            if (self == GetCharacterBody())
            {
                // DamageMult & FlatDmg
                float damageMult = 1 + GetTotalBonusStatValue("damage", true);
                float additionalDamage = GetTotalBonusStatValue("damage", false);

                // ArmorMult & FlatArmor
                float armorMult = 1 + GetTotalBonusStatValue("armor", true);
                float additionalArmor = GetTotalBonusStatValue("armor", false);

                // AttackSpeedMult & FlatAttackSpeed
                float attackSpeedMult = 1 + GetTotalBonusStatValue("attackSpeed", true);
                float additionalAttackSpeed = GetTotalBonusStatValue("attackSpeed", false);


                // MoveSpeedMult & FlatMoveSpeed
                float moveSpeedMult = 1 + GetTotalBonusStatValue("moveSpeed", true);
                float additionalMoveSpeed = GetTotalBonusStatValue("moveSpeed", false);

                // RegenMult & FlatRegen
                float regenMult = 1 + GetTotalBonusStatValue("regen", true);
                float additionalRegen = GetTotalBonusStatValue("regen", false);

                // HealthMult & FlatHealth
                float healthMult = 1 + GetTotalBonusStatValue("maxHealth", true);
                float additionalHealth = GetTotalBonusStatValue("maxHealth", false);

                Reflection.SetPropertyValue<float>(self, "damage", self.damage * damageMult + additionalDamage);
                Reflection.SetPropertyValue<float>(self, "armor", self.armor * armorMult + additionalArmor);
                Reflection.SetPropertyValue<float>(self, "attackSpeed", self.attackSpeed * attackSpeedMult + additionalAttackSpeed);
                Reflection.SetPropertyValue<float>(self, "moveSpeed", self.moveSpeed * moveSpeedMult + additionalMoveSpeed);
                Reflection.SetPropertyValue<float>(self, "regen", self.regen * regenMult + additionalRegen);
                Reflection.SetPropertyValue<float>(self, "maxHealth", self.maxHealth * healthMult + additionalHealth);


                // These calls run after the stats are written so strain and ki maximums read the
                // updated values, such as a new level.
                cTH.RecalculateMaxStrain();
                cKH.RecalculateKiMax();
            }
        }
    }
}
