/*
 * Tracks the character's ki: maximum, current value and per-second regeneration, and draws the ki
 * bar. Init runs only on the authoritative instance. It creates the UI, sets maximum ki from level
 * and skill stocks, fills ki to maximum and gives every skill definition a reference to this
 * handler. Because the base Init flag is set only there, regeneration and debug keys run only on
 * that instance. BonusStatHandler calls RecalculateKiMax whenever the body's stats are
 * recalculated.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using R2API.Utils;
using RoR2;
using RoR2.Skills;

namespace NS_Goku
{
    public class KiHandler : CharacterModComponent
{
        private KiBarUIHandler m_kiBarUIHandler;

        /// <summary>
        /// Bonus maximum ki per extra stock for the first four GenericSkill components, in the
        /// order GetComponents returns them.
        /// </summary>
        private float[] m_bonusKiSkillArray = { 1.0f, 10f, 15f, 30.0f };

        private float m_maxKi = m_baseMaxKi;
        private float m_currentKi;
        private float m_kiRegenPerSec = m_baseKiRegenPerSec;

        private const float m_baseMaxKi = 100;
        private const float m_addMaxKiPerLevel = 25f;
        private const float m_baseKiRegenPerSec = 1f;
        private const float m_additionalKiRegenPerSecPerLevel = 0.5f;
        private float m_cachedBonusKi = 0;


        public float GetMaxKi()
        {
            return m_maxKi;
        }

        public float GetCurrentKi()
        {
            return m_currentKi;
        }

        public float GetTotalKiRegenPerSec()
        {
            // Regeneration grows by 0.5 per second for each level above 1; for example, level 5
            // gives 1 + 4 × 0.5 = 3 ki per second.
            return m_kiRegenPerSec + (GetCharacterBody().level - 1) * m_additionalKiRegenPerSecPerLevel;
        }

        public float GetCurrentKiRatio()
        {
            // This is safe from division by zero because SetMaxKi never lets the maximum fall
            // below 1.
            return GetCurrentKi() / GetMaxKi();
        }

        public void SetCurrentKi(float newVal)
        {
            // Current ki is clamped to between 0 and the current maximum, so overdrafts and
            // overfills are silently cut off.
            m_currentKi = System.Math.Min(System.Math.Max(0, newVal), GetMaxKi());
        }

        public void SetMaxKi(float newVal)
        {
            // Current ki is left as it is here; the next SetCurrentKi or AddCurrentKi clamps it
            // into the new range.
            m_maxKi = System.Math.Max(1, newVal);
        }

        public void SetKiRegenPerSec(float newVal)
        {
            m_kiRegenPerSec = newVal;
        }

        public void AddCurrentKi(float newAddVal)
        {
            SetCurrentKi(GetCurrentKi() + newAddVal);
        }

        public void AddMaxKi(float newAddVal)
        {
            SetMaxKi(GetMaxKi() + newAddVal);
            // The added amount also goes into current ki, so raising the maximum does not lower
            // the fill ratio.
            AddCurrentKi(newAddVal);
        }

        public float GetCachedBonusKi()
        {
            return m_cachedBonusKi;
        }

        public override void Init()
        {
            if (IsAuthority())
            {
                InitialiseKiHandler();
                // The init flag is set only here, so a non-authoritative copy never runs
                // InternalUpdate.
                base.Init();
            }
        }

        private void InitialiseKiHandler()
        {
            CharacterMainPlugin.DebugLog("KiHandler::InitialiseKiHandler()!!");

            if (m_kiBarUIHandler == null)
            {
                CharacterMainPlugin.DebugLog("KiHandler; InitialiseKiHandler(); creating new KiBarUIHandler");
                m_kiBarUIHandler = new KiBarUIHandler(this);
                // Maximum ki must be calculated before filling, or current ki would be clamped to
                // the starting maximum of 100.
                RecalculateKiMax();
                SetCurrentKi(GetMaxKi());
            }

            RefreshSkillKiHandlers();
       }

        public void RefreshSkillKiHandlers()
        {
            foreach (GenericSkill cGS in transform.GetComponents<GenericSkill>())
            {
                if (cGS != null)
                {
                    CharacterModSkillDef cCMSD = (CharacterModSkillDef)cGS.skillDef;
                    if (cCMSD != null)
                    {
                        cCMSD.SetKiHandler(this);
                    }
                }
            }
        }

        protected void OnEnable()
        {
            CharacterMainPlugin.DebugLog("KiHandler; OnEnable()");
        }

        protected void OnDisable()
        {
            CharacterMainPlugin.DebugLog("KiHandler; OnDisable()");
            CleanupKiBarUIHandler();
        }

        private void OnDestroy()
        {
            CharacterMainPlugin.DebugLog("KiHandler; OnDestroy()");
            CleanupKiBarUIHandler();
        }
        
        private void CleanupKiBarUIHandler()
        {
            m_kiBarUIHandler = null;
        }

        protected override void InternalUpdate()
        {
            if (!IsAuthority())
                return;

            // Debug keys: K toggles infinite ki, G calls ToggleGod on the master, Shift+L adds 99
            // player levels, L adds 1, and P toggles maximum power level.
            if (CharacterMainPlugin.DEBUG_MODE)
            {
                if (Input.GetKeyDown(KeyCode.K))
                {
                    CharacterMainPlugin.INFINITE_KI_MODE = !CharacterMainPlugin.INFINITE_KI_MODE;
                }
                if (Input.GetKeyDown(KeyCode.G))
                {
                    Reflection.InvokeMethod(GetCharacterBody().master, "ToggleGod");
                }
                if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.L))
                {
                    TeamManager.instance.SetTeamLevel(TeamIndex.Player, TeamManager.instance.GetTeamLevel(TeamIndex.Player) + 99);
                }
                else if (Input.GetKeyDown(KeyCode.L))
                {
                    TeamManager.instance.SetTeamLevel(TeamIndex.Player, TeamManager.instance.GetTeamLevel(TeamIndex.Player) + 1);
                }
                if (Input.GetKeyDown(KeyCode.P))
                {
                    CharacterMainPlugin.MAX_POWER_LEVEL = !CharacterMainPlugin.MAX_POWER_LEVEL;
                }
                if (CharacterMainPlugin.INFINITE_KI_MODE)
                {
                    SetCurrentKi(GetMaxKi());
                }
            }


            // Regeneration applies every frame, scaled by deltaTime, and SetCurrentKi stops it at
            // the maximum.
            AddCurrentKi(GetTotalKiRegenPerSec() * Time.deltaTime);
        }

        private float GetKiMaxBonusFromSkillStocks()
        {
            // This also refreshes the cached value that GetCachedBonusKi returns.
            m_cachedBonusKi = 0;
            int idx = 0;
            foreach(GenericSkill cSkill in transform.GetComponents<GenericSkill>())
            {
                if (idx < 4)
                m_cachedBonusKi += m_bonusKiSkillArray[idx] * (cSkill.maxStock-1);
                idx++;
            }
            return m_cachedBonusKi;
        }

        public void RecalculateKiMax()
        {
            // Maximum ki is 100 plus 25 per level above 1 plus the stock bonus; at level 3 with a
            // bonus of 31 that is 100 + 50 + 31 = 181.
            if (GetCharacterBody())
                SetMaxKi(m_baseMaxKi + (m_addMaxKiPerLevel * (GetCharacterBody().level-1)) + GetKiMaxBonusFromSkillStocks());
        }

        public void OnGUI()
        {
            if (!IsAuthority())
                return;

            if (m_kiBarUIHandler != null)
                m_kiBarUIHandler.DrawGUI();
        }


    }

}
