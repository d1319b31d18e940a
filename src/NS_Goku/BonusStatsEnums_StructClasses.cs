/*
 * Defines the data model for stat bonuses: a single BonusStat holds one named value, either
 * percent or flat, and a BonusStatBundle groups several of them under an ID. Bundles sum their
 * matching entries for the handler that applies them. Each stat can also format itself as coloured
 * display text.
 */
using System.Collections.Generic;

namespace NS_Goku
{
    public static class BONUS_STAT_NAMES
    {
        /// <summary>
        /// Maps the internal stat keys that the handler reads to readable labels; any unknown name
        /// is returned unchanged.
        /// </summary>
        public static string ConvertStatNameToDisplayName(string statName)
        {
            switch (statName)
            {
                case "damage": return "Damage";
                case "armor": return "Armor";
                case "attackSpeed": return "Attack Speed";
                case "moveSpeed": return "Move Speed";
                case "regen": return "Health Regen";
                case "maxHealth": return "Max Health";
            }
            return statName;
        }
    }

    public struct BonusStat
    {
        public string StatName;
        public bool IsPercent;
        public float Value;

        public BonusStat(string newStatName, bool newIsPercent, float newValue)
        {
            StatName = newStatName;
            IsPercent = newIsPercent;
            Value = newValue;
        }

        public string GetStatDisplay()
        {
            // Non-negative values get a leading "+"; percent values go through
            // KingUtil.MultToPercent before "%" is appended, and the text is tinted #E5C962.
            return BONUS_STAT_NAMES.ConvertStatNameToDisplayName(StatName) + ": " + CharacterMainPlugin.ColorText((Value >= 0 ? "+" : "") + (IsPercent ? KingUtil.MultToPercent(Value).ToString() + "%" : Value.ToString()), "#E5C962");
        }
    }

    /// <summary>
    /// As a struct whose list is a reference, copies of a bundle share one stat list. A bundle must
    /// be created with the constructor, because the default value has no list.
    /// </summary>
    public struct BonusStatBundle
    {
        public string UniqueID;

        private List<BonusStat> m_bonusStats;

        public BonusStatBundle(string newUniqueID)
        {
            UniqueID = newUniqueID;
            m_bonusStats = new List<BonusStat>();
        }


        public int GetBonusStatsCount()
        {
            return m_bonusStats.Count;
        }

        public BonusStat GetBonusStat(int idx) { 
            return m_bonusStats[idx];
        }

        public void AddBonusStat(string newStatName, bool newIsPercent, float newValue)
        {
            // Zero values are skipped, so they never appear in counts or the debug display.
            if (newValue == 0)
                return;
            m_bonusStats.Add(new BonusStat(newStatName, newIsPercent, newValue));
        }

        public float GetBonusStatValue(string statName, bool percent)
        {
            float totalValue = 0;
            foreach (BonusStat aBonus in m_bonusStats)
            {
                if (aBonus.StatName == statName)
                {
                    // The condition is true exactly when the entry's IsPercent equals the
                    // requested flag, so percent and flat entries are summed separately.
                    if ((percent && aBonus.IsPercent) || (!percent && !aBonus.IsPercent))
                    {
                        totalValue += aBonus.Value;
                    }
                }
            }
            return totalValue;
        }
    }
}
