/*
 * Tracks which transformations are loaded, which are chosen, and which are live for the current
 * run. InitBank must run first: it builds the loaded array, one instance per form, and fills the
 * chosen list with default loaded indexes, main forms first, then kaioken.
 * AddChosenRuntimeTransformationIndex keeps the main entries at the front, sorted by unlock
 * requirement with Ultra Instinct last. At each run start, SetupRuntimeTransformations builds
 * fresh instances from the chosen indexes into the runtime list, then either adjusts Ultra
 * Instinct against the form before it or removes it. RuntimeTransformationValues holds per-form
 * usage time and its mastery flags.
 */
using System;
using System.Collections.Generic;

using R2API.Utils;
using RoR2;
using RoR2.Networking;

using UnityEngine;
using UnityEngine.Networking;

using System.Linq;
namespace NS_Goku
{
    #region RuntimeTransformationValues Weirdness

    /// <summary>
    /// A struct kept in TransformationState.RuntimeValues, so updates only stick when made through
    /// that field; a copy in a local variable changes on its own.
    /// </summary>
    public struct RuntimeTransformationValues 
    {
        //whether the transformation is available or not
        public bool IsAvailable;

        //time used
        private float TimeUsed;
        /// <summary>
        /// Seconds of use needed: 420 to master, 900 to perfect.
        /// </summary>
        private const float TimeForMastered = 420f;
        private const float TimeForPerfected = 900f;
        public float GetTimeUsed()
        {
            return TimeUsed;
        }

        /// <summary>
        /// Call once per frame while the form is active. Clamping at 900 stops growth once the
        /// perfected threshold is reached.
        /// </summary>
        public void UpdateTimeUsed()
        {
            TimeUsed += Time.deltaTime;
            TimeUsed = Mathf.Clamp(TimeUsed, 0f, TimeForPerfected);
        }
        //whether the form is mastered or not
        public bool IsMastered;

        //whether the form is perfected or not
        public bool IsPerfected;

        //whether forms is used this run
        public bool HasBeenUsed;    
        
        /// <summary>
        /// Returns true only on the call that first sets IsMastered, and false before and after.
        /// For example, TimeUsed 419.99 plus a 0.02 frame gives 420.01, which sets the flag and
        /// returns true once.
        /// </summary>
        public bool CheckIsMastered()
        {
            if (!IsMastered)
            {
                //mastered logic
                if (TimeUsed >= TimeForMastered)
                {
                    IsMastered = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same one-time pattern at 900 seconds; because of the clamp, TimeUsed reaches exactly 900
        /// and passes this test.
        /// </summary>
        public bool CheckIsPerfected()
        {
            if (!IsPerfected)
            {
                //perfect logic
                if (TimeUsed >= TimeForPerfected)
                {
                    IsPerfected = true;
                    return true;
                }
            }
            return false;
        }

    }

    #endregion

    #region TRANSFORMATION BANK & UTILS

    public static class TransformationBank
    {
        /// <summary>
        /// Built by InitBank; index positions here are the loaded indexes stored in the chosen
        /// list.
        /// </summary>
        private static TransformationState[] AllLoadedTransformations;
        /// <summary>
        /// Loaded indexes, main forms first in sorted order, followed by the kaioken entries.
        /// </summary>
        private static List<int> m_chosenRuntimeTransformationIndexes = new List<int>();
        /// <summary>
        /// Fresh instances for the current run, rebuilt at each run start; these positions are
        /// runtime indexes and can differ from chosen positions after nulls are skipped or Ultra
        /// Instinct is removed.
        /// </summary>
        private static List<TransformationState> m_runtimeTransformations = new List<TransformationState>();

        //I'll just have to manage sorting here, since adding/removing gets too confusing if I add without managing things properly
        public static void AddChosenRuntimeTransformationIndex(int newIndex, ETransformationType tType)
        {
            //AND ONLY SORT MAIN
            if (tType == ETransformationType.MAIN)
            {
                //clone compariable current<main> indexes
                List<int> tempList = new List<int>();

                // Copy the main-form entries, checking both the type flag and the class, so they
                // can be re-sorted together with the new index. Non-main indexes are ignored.
                // Nothing happens at all unless the new index is MAIN.
                foreach (int indexToTest in m_chosenRuntimeTransformationIndexes)
                {
                    TransformationState stateToTest = AllLoadedTransformations[indexToTest];
                    //is a main transformation
                    if (stateToTest.GetTransformationType() == ETransformationType.MAIN)
                    {
                        if (stateToTest is MainTransformationState)
                        {
                            tempList.Add(indexToTest);
                        }
                    }
                }

                //add new state
                tempList.Add(newIndex);

                //sort
                tempList.Sort(SortByPLR);

                //remove all
                for (int i = m_chosenRuntimeTransformationIndexes.Count - 1; i >= 0; i--) 
                {
                    // Walking backwards keeps earlier positions valid while RemoveAt shifts later
                    // items. After this, only non-main entries remain, and the sorted mains are
                    // inserted back in front of them.
                    int currentIndex = m_chosenRuntimeTransformationIndexes[i];
                    TransformationState testState = AllLoadedTransformations[currentIndex];

                    if (testState.GetTransformationType() == ETransformationType.MAIN)
                    {
                        if (testState is MainTransformationState)
                        {
                            m_chosenRuntimeTransformationIndexes.RemoveAt(i);
                        }                       
                    }
                }

                //insert all into it: (hopefully this keeps the other forms intact)
                m_chosenRuntimeTransformationIndexes.InsertRange(0, tempList);

            }
        }

        /// <summary>
        /// Comparison for List.Sort over loaded indexes, by unlock power level. For example, SSJ4
        /// (4,000,000), SSR (30,000,000) and SSB3 (150,000,000) sort in that order, and Ultra
        /// Instinct (100,000,000) still goes after SSB3.
        /// </summary>
        private static int SortByPLR(int tIndex1, int tIndex2)
        {
            MainTransformationState st1 = AllLoadedTransformations[tIndex1] as MainTransformationState;
            MainTransformationState st2 = AllLoadedTransformations[tIndex2] as MainTransformationState;

            if (!st1.IsUltraInstinct() && !st2.IsUltraInstinct())
            {
                return st1.GetPowerLevelRequirementToUnlock().CompareTo(st2.GetPowerLevelRequirementToUnlock());
            }
            //if first == ultra instinct, it must be the last 
            if (st1.IsUltraInstinct())
            {
                // Any positive result puts the Ultra Instinct entry after the other.
                return int.MaxValue;
            }
            // Reached only when the second state is Ultra Instinct, so the first goes before it.
            return -1;
        }

        /// <summary>
        /// Maps a position in the chosen list to a loaded index, logging and returning -1 when out
        /// of range.
        /// </summary>
        public static int GetChosenRuntimeTransformationIndex(int idx)
        {
            if (idx >=0 && idx < m_chosenRuntimeTransformationIndexes.Count)
            {
                return m_chosenRuntimeTransformationIndexes[idx];
            }
            CharacterMainPlugin.DebugLog("GetChosenRuntimeTransformationIndex(); Failed To Get Transformation Index | Index: " + idx);
            return -1;
        }

        public static int GetChosenRuntimeTransformationIndexesCount()
        {
            return m_chosenRuntimeTransformationIndexes.Count;
        }

        /// <summary>
        /// Counts chosen main forms. The base form is counted only if includeBaseForm is true, and
        /// Ultra Instinct only if includeUltraInstinct is true. Indexes that resolve to null are
        /// skipped.
        /// </summary>
        public static int GetChosenRuntimeMainTransformationIndexesCount(bool includeBaseForm, bool includeUltraInstinct = false)
        {
            int foundCount = 0;
            foreach (int idx in m_chosenRuntimeTransformationIndexes)
            {
                TransformationState tState = GetLoadedTransformation(idx);
                if (tState != null)
                {
                    if (!tState.IsBaseForm() || (tState.IsBaseForm() && includeBaseForm))
                    {
                        if (tState.GetTransformationType() == ETransformationType.MAIN)
                        {
                            MainTransformationState mTState = GetLoadedTransformation(idx) as MainTransformationState;
                            if (mTState != null)
                            {
                                if (!mTState.IsUltraInstinct() || (mTState.IsUltraInstinct() && includeUltraInstinct))
                                {
                                    foundCount++;
                                }
                            }
                        }
                    }
                }

            }
            return foundCount;
        }

        /// <summary>
        /// Every loaded MAIN index except base forms, in loaded order, whether chosen or not.
        /// </summary>
        public static List<int> GetAllLoadedMainTransformationIndexes()
        {
            List<int> allMainTransformations = new List<int>();

            for (int i = 0; i < AllLoadedTransformations.Length; i++)
            {
                TransformationState tState = AllLoadedTransformations[i];

                if (tState != null && !tState.IsBaseForm())
                {
                    if (tState.GetTransformationType() == ETransformationType.MAIN)
                    {
                        allMainTransformations.Add(i);
                    }
                }
            }

            return allMainTransformations;
        }

        /// <summary>
        /// Loaded main forms not yet chosen. None of the default names match SSB3, SSR or SSJ4, so
        /// with the defaults those forms (loaded indexes 7 to 9) stay in this list.
        /// </summary>
        public static List<int> GetLeftoverMainTransformationIndexes()
        {
            List<int> leftoverMainTransformations = GetAllLoadedMainTransformationIndexes();

            for (int i = 0; i < m_chosenRuntimeTransformationIndexes.Count; i++)
            {
                int chosenRuntimeIdx = m_chosenRuntimeTransformationIndexes[i];
                TransformationState tState = AllLoadedTransformations[chosenRuntimeIdx];

                if (tState != null && !tState.IsBaseForm())
                {
                    if (tState.GetTransformationType() == ETransformationType.MAIN)
                    {
                        leftoverMainTransformations.Remove(chosenRuntimeIdx);
                    }
                }
            }

            return leftoverMainTransformations;
        }

        /// <summary>
        /// InitBank must have run, since the array is only assigned there. Out-of-range indexes are
        /// logged and return null.
        /// </summary>
        public static TransformationState GetLoadedTransformation(int stateIdx)
        {
            if (AllLoadedTransformations.Length > 0)
            {
                if (stateIdx >= 0 && stateIdx < AllLoadedTransformations.Length)
                {
                    return AllLoadedTransformations[stateIdx];
                }
            }
            CharacterMainPlugin.DebugLog("GetLoadedTransformation(); Failed To Get Transformation | Index: " + stateIdx);
            return null;
        }

        /// <summary>
        /// Takes a position in the chosen list, not a loaded index; List.RemoveAt throws when the
        /// position is out of range.
        /// </summary>
        public static void RemoveChosenRuntimeTransformationIndex(int idx)
        {
            m_chosenRuntimeTransformationIndexes.RemoveAt(idx);
        }

        /// <summary>
        /// Exact, case-sensitive name match returning the first hit; returns null without logging
        /// if none match.
        /// </summary>
        public static TransformationState FindLoadedTransformation(string transformationName)
        {
            TransformationState foundTransformation = null;
            for (int i = 0; i < AllLoadedTransformations.Length; i++)
            {
                if (AllLoadedTransformations[i].GetName() == transformationName)
                {
                    foundTransformation = AllLoadedTransformations[i];
                    break;
                }
            }

            return foundTransformation;
        }

        /// <summary>
        /// Same match as FindLoadedTransformation, but returns the position, or logs and returns
        /// -1.
        /// </summary>
        public static int FindLoadedTransformationIndex(string transformationName)
        {
            for (int i = 0; i < AllLoadedTransformations.Length; i++)
            {
                if (AllLoadedTransformations[i].GetName() == transformationName)
                {
                    return i;
                }
            }

            CharacterMainPlugin.DebugLog("FindLoadedTransformationIndex(); Failed To Find Transformation | name: " + transformationName);
            return -1;
        }

        /// <summary>
        /// Searches the current run's list, so the result is a runtime index that is only valid
        /// until the next rebuild or removal.
        /// </summary>
        public static int FindRuntimeTransformationIndex(string transformationName)
        {
            for (int i = 0; i < m_runtimeTransformations.Count; i++)
            {
                if (m_runtimeTransformations[i].GetName() == transformationName)
                {
                    return i;
                }
            }
            CharacterMainPlugin.DebugLog("FindRuntimeTransformationIndex(); Failed To Find Transformation | name: " + transformationName);
            return -1;
        }

        public static void InitBank()
        {
            CharacterMainPlugin.DebugLog("TransformationBank::InitBank()");
            AllLoadedTransformations = GeneratedTransformations.GenerateAllTransformations();
            // Must follow the array assignment, because the defaults are found by name in the
            // loaded array. Add appends, so a repeat call adds a second set.
            SetupDefaultRuntimeTransformationIndexes();
        }

        private static void SetupDefaultRuntimeTransformationIndexes()
        {
            CharacterMainPlugin.DebugLog("SetupDefaultRuntimeTransformationIndexes()");
            // A name that is not found adds -1 to the list.
            m_chosenRuntimeTransformationIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Base Form"));
            m_chosenRuntimeTransformationIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan"));
            m_chosenRuntimeTransformationIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan 2"));
            m_chosenRuntimeTransformationIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan 3"));
            m_chosenRuntimeTransformationIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan God"));
            m_chosenRuntimeTransformationIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan Blue"));
            m_chosenRuntimeTransformationIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Ultra Instinct"));
            // Kaioken entries follow every main form, which is the layout
            // AddChosenRuntimeTransformationIndex keeps.
            m_chosenRuntimeTransformationIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Kaioken None"));
            m_chosenRuntimeTransformationIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Kaioken"));
            m_chosenRuntimeTransformationIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Kaioken x3"));
            m_chosenRuntimeTransformationIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Kaioken x10"));
            m_chosenRuntimeTransformationIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Kaioken x20"));
        }

        /// <summary>
        /// Relies on the sorted order putting Ultra Instinct just after the strongest chosen main
        /// form. If Ultra Instinct is missing or first, or the previous entry is not a main form, a
        /// null state skips every change.
        /// </summary>
        public static void SetupRuntimeUltraInstinctValues()
        {
            int ultraInstinctRuntimeIndex = TransformationBank.FindRuntimeTransformationIndex("Ultra Instinct");
            MainTransformationState uiState = TransformationBank.GetRuntimeTransformationState(ultraInstinctRuntimeIndex) as MainTransformationState;
            MainTransformationState prevState = TransformationBank.GetRuntimeTransformationState(ultraInstinctRuntimeIndex - 1) as MainTransformationState;          
            if (uiState != null && prevState != null)
            {
                // Each field becomes the larger of its own value and the previous form's value
                // plus a margin. The changes apply to this run's instance only, so the loaded copy
                // used for sorting keeps its original values.
                Reflection.SetFieldValue(uiState, "m_damagePercentBonus", Mathf.Max(uiState.GetDamagePercentBonus(), prevState.GetDamagePercentBonus() + KingUtil.PercentToMult(25)));
                Reflection.SetFieldValue(uiState, "m_armorPercentBonus", Mathf.Max(uiState.GetArmorPercentBonus(), prevState.GetArmorPercentBonus() + KingUtil.PercentToMult(100)));
                Reflection.SetFieldValue(uiState, "m_healthRegenPercentBonus", Mathf.Max(uiState.GetHealthRegenPercentBonus(), prevState.GetHealthRegenPercentBonus() + KingUtil.PercentToMult(10)));
                Reflection.SetFieldValue(uiState, "m_chargeMultMod", Mathf.Max(uiState.GetChargeMultMod(), prevState.GetChargeMultMod() + KingUtil.PercentToMult(100)));
                // For example, with SSB3 (150,000,000) just before it, the requirement becomes
                // max(100,000,000, 300,000,000) = 300,000,000.
                Reflection.SetFieldValue(uiState, "m_powerLevelRequirementToUnlock", Mathf.Max(uiState.GetPowerLevelRequirementToUnlock(), prevState.GetPowerLevelRequirementToUnlock() * 2f));
            }
        }

        /// <summary>
        /// Run-start handler; the run argument is not used. The runtime forms are rebuilt before
        /// character statics are reset.
        /// </summary>
        public static void OnRunStartGlobal_Event(Run run)
        {
            SetupRuntimeTransformations();
            CharacterMainPlugin.ResetStaticCharacterValues();
        }

        private static void SetupRuntimeTransformations()
        {
            CharacterMainPlugin.DebugLog("SetupRuntimeTransformations()");
            //clear out whatever is in there right now
            m_runtimeTransformations.Clear();
            // Each chosen index becomes a new instance, so usage time and mastery flags in
            // RuntimeValues start from their defaults every run.
            for (int i = 0; i < m_chosenRuntimeTransformationIndexes.Count; i++)
            {
                int idx = m_chosenRuntimeTransformationIndexes[i];
                TransformationState newTransformationState = GeneratedTransformations.GenerateTransformation(idx);

                // Indexes the factory does not know, such as -1, are dropped, so the runtime list
                // can be shorter than the chosen list.
                if (newTransformationState != null)
                {
                    CharacterMainPlugin.DebugLog("SetupRuntimeTransformations(); adding newTransformationState: " + newTransformationState.GetName() + ", idx: " + idx);
                    m_runtimeTransformations.Add(newTransformationState);
                }
            }

            //UltraInstinct Values
            if (CharacterMainPlugin.UltraInstinctEnabled())
            {
                SetupRuntimeUltraInstinctValues();
            }
            else
            {
                // If Ultra Instinct is not present, the -1 index is ignored by the bounds check in
                // RemoveRuntimeTransformation.
                RemoveRuntimeTransformation(FindRuntimeTransformationIndex("Ultra Instinct"));
            }
        }

        public static void RemoveRuntimeTransformation(int idx)
        {
            if (idx >= 0 && idx < m_runtimeTransformations.Count)
            {
                CharacterMainPlugin.DebugLog("RemoveRuntimeTransformation(); removing runtime transformation: " + m_runtimeTransformations[idx].GetName() + ", idx: " + idx);
                m_runtimeTransformations.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Returns null for an index out of range, which SetupRuntimeUltraInstinctValues relies on
        /// for index -1 or the position before 0.
        /// </summary>
        public static TransformationState GetRuntimeTransformationState(int transformationIdx)
        {
            if (transformationIdx >= 0 && transformationIdx < m_runtimeTransformations.Count)
            {
                return m_runtimeTransformations[transformationIdx];
            }
            return null;
        }

        /// <summary>
        /// Runtime index of the first TKaiokenNone instance, or -1 if the run has none.
        /// </summary>
        public static int GetRuntimeKaiokenNoneTransformationIdx()
        {
            for (int i = 0; i < m_runtimeTransformations.Count; i++)
            {
                TransformationState runtimeState = TransformationBank.GetRuntimeTransformationState(i);
                if (runtimeState is TKaiokenNone)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetRuntimeTransformationsCount()
        {
            return m_runtimeTransformations.Count;
        }
    }

    #endregion
}
