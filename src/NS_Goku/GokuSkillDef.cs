/*
 * Skill definition that both gates skills on ki and charges ki for them. A skill is usable only
 * when the base SkillDef allows it, a KiHandler has been set, current ki covers both the flat cost
 * and the percentage cost, and a DashHandler, if one is set, reports no dash in progress.
 * CanExecute and IsReady both apply this test. On execution both costs are subtracted through the
 * KiHandler, each scaled by the slot's cooldownScale.
 */
using JetBrains.Annotations;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{
    public class GokuSkillDef : SkillDef
    {
        private KiHandler m_kiHandler;
        public KiHandler GetKiHandler() { return m_kiHandler; }

        private DashHandler m_dashHandler;
        public DashHandler GetDashHandler() { return m_dashHandler; }

        public float BaseKiCostToExecute;

        public float PercentKiCostToExecute;


        public void SetKiHandler(KiHandler newKiHandler)
        {
            m_kiHandler = newKiHandler;
        }

        public void SetDashHandler(DashHandler newDashHandler)
        {
            m_dashHandler = newDashHandler;
        }

        /// <summary>
        /// Returns 0 for a zero cost. Otherwise it scales the cost by cooldownScale and floors it
        /// at 1: for example, 10 with a scale of 0.05 gives 0.5, which is raised to 1.
        /// </summary>
        public float GetCalculatedKiCostToExecute(float value, [NotNull] GenericSkill skillSlot)
            {
                if (value != 0f)
                {
                    return Mathf.Max(1f, value * skillSlot.cooldownScale);
                }
                return 0f;
            }

        private bool CheckIsDashing()
        {
            return GetDashHandler() != null && GetDashHandler().IsDashing();
        }

        /// <summary>
        /// Returns plain instance data, so nothing extra is stored per slot.
        /// </summary>
        public override BaseSkillInstanceData OnAssigned([NotNull] GenericSkill skillSlot)
        {
            return new BaseSkillInstanceData();
        }

        public override void OnExecute([NotNull] GenericSkill skillSlot)
        {
            base.OnExecute(skillSlot);
            float stockKiCost = GetCalculatedKiCostToExecute(BaseKiCostToExecute, skillSlot);
            // This cost is a fraction of max ki: 0.25 with a scale of 1 and max ki of 100 costs
            // 25.
            float stockPercentKiCost = PercentKiCostToExecute * skillSlot.cooldownScale;
            if (stockKiCost != 0f && GetKiHandler() != null)
            {
                GetKiHandler().AddCurrentKi(-stockKiCost);
            }
            if (stockPercentKiCost > 0f && GetKiHandler() != null)
            {
                GetKiHandler().AddCurrentKi(-(stockPercentKiCost * GetKiHandler().GetMaxKi()));
            }
        }

        private bool CanAfford([NotNull] GenericSkill skillSlot)
        {
            // With no KiHandler set this is false, so the skill can never be used until
            // SetKiHandler has been called.
            return GetKiHandler() != null && CanAffordBaseCost(skillSlot) && CanAffordPercentCost(skillSlot);
        }

        private bool CanAffordBaseCost([NotNull] GenericSkill skillSlot)
        {
            float stockKiCost = GetCalculatedKiCostToExecute(BaseKiCostToExecute, skillSlot);
            return GetKiHandler().GetCurrentKi() >= stockKiCost;
        }

        /// <summary>
        /// Each cost is compared with current ki on its own, not as a sum with the other cost.
        /// </summary>
        private bool CanAffordPercentCost([NotNull] GenericSkill skillSlot)
        {
            float stockPercentKiCost = PercentKiCostToExecute * skillSlot.cooldownScale;
            return GetKiHandler().GetCurrentKi() >= GetKiHandler().GetMaxKi() * stockPercentKiCost;
        }

        private bool CanUseSkill([NotNull] GenericSkill skillSlot)
        {
            return CanAfford(skillSlot) && !CheckIsDashing();
        }

        public override bool CanExecute([NotNull] GenericSkill skillSlot)
        {
            return base.CanExecute(skillSlot) && CanUseSkill(skillSlot);
        }

        public override bool IsReady([NotNull] GenericSkill skillSlot)
        {
            return base.IsReady(skillSlot) && CanUseSkill(skillSlot);
        }
    }

}
