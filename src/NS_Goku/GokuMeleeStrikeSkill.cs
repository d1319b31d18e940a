/*
 * Configures the primary melee combo. It slows the animation speed, builds seven attack entries
 * whose clip names come from zero-padded numbers, maps swing indices to voice clips and raises the
 * locked hip position. The skill description adds a coloured note about Kaioken.
 */
using EntityStates;
using NS_KingModUtilities;
using RoR2;
using UnityEngine;

namespace NS_Goku
{
    public class GokuMeleeStrikeSkill : MeleeStrikeSkill
    {                       
        public static string GetSkillDescription()
        {
            // The description adds a second line saying the strike teleports instead while Kaioken
            // is active, with the word Kaioken in its own colour.
            return $"{GetBaseSkillDescription()}\n" + $"{MainPlugin.ColorText("Teleports instead if ", "#03f4fc")}" + 
                $"{MainPlugin.ColorText("Kaioken", "#FF5400")}{MainPlugin.ColorText(" is active!", "#03f4fc")}";
        }

        #region State
        public override void OnEnter()
        {
            base.OnEnter();

            // This is assigned after base.OnEnter, so it replaces whatever value the base left,
            // and combo animations play at three quarters speed.
            m_animationSpeedMulti = 0.75f; 
        }
        #endregion

        #region Attacks

        protected override string ConstructMeleeAttackAnimName(int num)
        {
            // Numbers are padded to three digits, so 7 gives GOK_ATC_007 and 12 gives GOK_ATC_012.
            // Both placeholders receive the same number.
            if (num < 10)
                return string.Format("GOK_BAS_BONE|GOK_BAS_BONE|GOK_ATC_00{0}|GOK_ATC_00{1}_Layer0", num, num);
            else return string.Format("GOK_BAS_BONE|GOK_BAS_BONE|GOK_ATC_0{0}|GOK_ATC_0{1}_Layer0", num, num);
        }

        protected override uint GetSwingVoiceSoundID(int voiceIdx)
        {
            // Any index other than 0, 1 or 2 returns 0.
            uint voiceSoundID = 0;
            switch (voiceIdx)
            {
                case 0:
                    voiceSoundID = GokuSounds.primary_swing_voice_0;
                    break;
                case 1:
                    voiceSoundID = GokuSounds.primary_swing_voice_1;
                    break;
                case 2:
                    voiceSoundID = GokuSounds.primary_swing_voice_2;
                    break;
            }
            return voiceSoundID;
        }

        protected override void InitMeleeAttackData()
        {
            // Entries 0 to 3 use matching state and clip numbers. Entries 4, 5 and 6 take their
            // state names from those indices but play clips 7, 12 and 13.
            m_meleeAttacks = new NewMeleeAttackData[] {

                new NewMeleeAttackData(ConstructMeleeAttackAnimStateName(0),
                ConstructMeleeAttackAnimName(0), 0U, BaseSounds.primary_swing_0, 0, 0.21f, 0.25f, true),

                new NewMeleeAttackData(ConstructMeleeAttackAnimStateName(1), ConstructMeleeAttackAnimName(1), 0U, BaseSounds.primary_swing_0, 1, 0.25f, 0.25f, false),

                new NewMeleeAttackData(ConstructMeleeAttackAnimStateName(2), ConstructMeleeAttackAnimName(2), 0U, BaseSounds.primary_swing_0, 0, 0.29f, 0.25f, true),

                new NewMeleeAttackData(ConstructMeleeAttackAnimStateName(3), ConstructMeleeAttackAnimName(3), 0U, BaseSounds.primary_swing_0, 1, 0.16f, 0.25f, false),

                new NewMeleeAttackData(ConstructMeleeAttackAnimStateName(4),ConstructMeleeAttackAnimName(7), 0U, BaseSounds.primary_swing_0, 0, 0.31f, 0.25f, true),

                new NewMeleeAttackData(ConstructMeleeAttackAnimStateName(5),ConstructMeleeAttackAnimName(12), 0U, BaseSounds.primary_swing_0, 1, 0.28f, 0.25f, false),

                new NewMeleeAttackData(ConstructMeleeAttackAnimStateName(6),ConstructMeleeAttackAnimName(13), 0U, BaseSounds.primary_swing_0, 2, 0.28f, 0.25f, false),
            };
        }
        #endregion

        #region Misc
        //Goku positions himself a bit higher from his hips
        protected override void LockHipPosition()
        {
            // The hip is held with a vertical offset of 1.2 units.
            m_characterModelSwap.SetLockHipPosition(true, new Vector3(0, 1.2f, 0));
        }
        #endregion
    }
}
