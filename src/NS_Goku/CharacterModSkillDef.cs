/*
 * Skill definition that charges ki when it runs and blocks readiness on ki and dash state. The ki
 * and dash handlers come in through the setters. Without a ki handler the skill can never be
 * executed, while a missing dash handler counts as not dashing. A cost has two parts. The flat
 * part is scaled by the slot's cooldown scale and floored at 1. The percent part is scaled the
 * same way and then multiplied by max ki. CanExecute and IsReady both check these parts against
 * current ki, and OnExecute subtracts them.
 */
using JetBrains.Annotations;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace NS_Goku
{
    public class CharacterModSkillDef : SkillDef
    {
        private KiHandler m_kiHandler;
        private DashHandler m_dashHandler;

        //A Flat Amount of Ki Subtracted
        //More Accurate Formalla for this is ; float stockKiCost = (BaseKiCostToExecute * skillSlot.cooldownScale).
        public float BaseKiCostToExecute;

        //A Percent Amount of Max Ki Subtracted
        //More Accurate Formalla for this is ; float stockPercentKiCost = (PercentKiCostToExecute * skillSlot.cooldownScale) * m_kiHandler.GetMaxKi();
        public float PercentKiCostToExecute;

        public KiHandler GetKiHandler()
        {
            return m_kiHandler;
        }

        public DashHandler GetDashHandler()
        {
            return m_dashHandler;
        }

        public void SetKiHandler(KiHandler newKiHandler)
        {
            m_kiHandler = newKiHandler;
        }

        public void SetDashHandler(DashHandler newDashHandler)
        {
            m_dashHandler = newDashHandler;
        }


        /// <summary>
        /// Zero stays free, and any other cost is raised to at least 1. Example: value 5 at scale
        /// 0.1 gives 0.5, which becomes 1.
        /// </summary>
        public static float GetCalculatedKiCostToExecute(float value, float cooldownScale)
        {
            return value == 0 ? 0f : Mathf.Max(1f, value * cooldownScale);
        }

        protected bool CheckIsDashing()
        {
            return GetDashHandler() != null && GetDashHandler().IsDashing();
        }

        public override BaseSkillInstanceData OnAssigned([NotNull] GenericSkill skillSlot)
        {
            return new BaseSkillInstanceData();
        }

        public override void OnExecute([NotNull] GenericSkill skillSlot)
        {
            base.OnExecute(skillSlot);

            float stockKiCost = GetCalculatedKiCostToExecute(BaseKiCostToExecute, skillSlot.cooldownScale);
            float stockPercentKiCost = PercentKiCostToExecute * skillSlot.cooldownScale;

            // The two parts are removed one after the other. Example: flat 10 and percent 0.2 at
            // scale 1 with max ki 100 remove 10 and then 20.
            if (stockKiCost != 0 && GetKiHandler() != null)
            {
                //reduce ki
                GetKiHandler().AddCurrentKi(-stockKiCost);
            }

            if (stockPercentKiCost > 0 && GetKiHandler() != null)
            {
                //reduce ki
                GetKiHandler().AddCurrentKi(-(stockPercentKiCost * GetKiHandler().GetMaxKi()));
            }
        }

        protected virtual bool CanAfford([NotNull] GenericSkill skillSlot)
        {
            // Each part is compared with current ki on its own, not as a sum. Example: with 25 ki,
            // costs of 10 and 20 both pass.
            return GetKiHandler() != null && CanAffordBaseCost(skillSlot) && CanAffordPercentCost(skillSlot);
        }

        private bool CanAffordBaseCost([NotNull] GenericSkill skillSlot)
        {
            float stockKiCost = GetCalculatedKiCostToExecute(BaseKiCostToExecute, skillSlot.cooldownScale);
            return GetKiHandler().GetCurrentKi() >= stockKiCost;
        }

        private bool CanAffordPercentCost([NotNull] GenericSkill skillSlot)
        {
            float stockPercentKiCost = PercentKiCostToExecute * skillSlot.cooldownScale;
            return GetKiHandler().GetCurrentKi() >= (GetKiHandler().GetMaxKi() * stockPercentKiCost);
        }

        protected virtual bool CanUseSkill([NotNull] GenericSkill skillSlot)
        {
            return CanAfford(skillSlot) && !CheckIsDashing(); //bothCheck
        }

        public override bool CanExecute([NotNull] GenericSkill skillSlot)
        {
            return base.CanExecute(skillSlot) && CanUseSkill(skillSlot);
        }

        /// <summary>
        /// IsReady also applies the ki and dash checks, so the slot reads as not ready while the
        /// skill is unaffordable or a dash is running.
        /// </summary>
        public override bool IsReady([NotNull] GenericSkill skillSlot)
        {
            return base.IsReady(skillSlot) && CanUseSkill(skillSlot);
        }
    }
}
