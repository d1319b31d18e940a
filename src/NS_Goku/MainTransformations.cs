using RoR2;
using RoR2.Skills;
using System.Security;
using System.Security.Permissions;
using UnityEngine;

namespace NS_Goku {
    //Goku's transformations have been moved out of his primary and secondary skills so the player can choose their own amount of transformations their character has

    //so far this is the best transformation initialization template for normal transformations
    public class TBaseForm : MainTransformationState {
        /// <summary>
        /// The base form sets every field the other forms set, with no aura objects, no ki drain, 0
        /// for each percent bonus and 1 for both plain factors. It is the only form here that sets
        /// m_isBaseForm to true.
        /// </summary>
        public override void InitTransformation() {
            //normal transformation!
            base.InitTransformation();
            //strings/ui
            m_name = "Base Form";
            m_abbr = "BASE";
            m_isBaseForm = true;

            //visuals
            m_startAura = null;
            // No form in this file has a cutscene, so each one keeps m_cutsceneStartAura null and
            // m_cutsceneStartSoundID 0 alongside m_hasCutscene false.
            m_cutsceneStartAura = null;
            m_loopingAura = null;

            m_auraSoundID = 0;
            m_startSoundID = 0;
            m_firstTimeTransformSoundID = 0;
            m_cutsceneStartSoundID = 0;

            //stat
            m_kiDrain = 0;
            // The percent bonuses here are the floor the other forms scale up from: damage goes 0,
            // 50, 100, 170, 225, 275 from base to Blue.
            m_damagePercentBonus = KingUtil.PercentToMult(0); //mult is 1+percent
            m_armorPercentBonus = KingUtil.PercentToMult(0);
            m_healthRegenPercentBonus = KingUtil.PercentToMult(0);
            // Both factors stay at 1 here. Charge rises with each form, 1, 1.25, 1.5, 1.8, 2.25,
            // 2.5, but strain does not.
            m_chargeMultMod = 1; //not a percent, another stat multiplier
            m_strainMult = 1; //multiplies effect of strain

            m_hairIndex = EHairIndex.NORMAL;
            m_ssjhairMaterialOverride = Assets.Base_Black; //hair color
            m_eyeMaterial = Assets.Eye_Black;
            m_textColor = Color.white;
            m_kiChargeColor = Color.white;

            //misc
            m_powerLevelRequirementToUnlock = 0; //the power level you need to reach in user's current matchmaking session to unlock this transformation  
            m_isUltraInstinct = false; //for the cancel input

            //cutscenes
            m_hasCutscene = false;
            m_masteredHairMaterialOverride = null; //when mastered, my goal is to pass this variable into any lab made UI I have alongside "mastered"

            m_uniqueSkillName = "None"; //this should be set to the transformation's unique skill name
        }
    }

    public class TSuperSaiyan : MainTransformationState {
        /// <summary>
        /// This is the first form above base. Its ki drain of 7 starts the climb 7, 12, 22, 30, 37
        /// through Blue.
        /// </summary>
        public override void InitTransformation() {
            //normal transformation!
            base.InitTransformation();
            //strings/ui
            m_name = "Super Saiyan";
            m_abbr = "SSJ";
            m_isBaseForm = false;

            //visuals
            m_startAura = Assets.AuraStart_SSJ_FX;
            m_cutsceneStartAura = null;
            m_loopingAura = Assets.Aura_SSJ_FX;

            m_auraSoundID = Sounds.aura_ssj;
            // All five non-base forms share Sounds.transformation as their start sound. Only the
            // aura and first-time sounds differ per form.
            m_startSoundID = Sounds.transformation;
            m_firstTimeTransformSoundID = Sounds.first_ssj;
            m_cutsceneStartSoundID = 0;

            //stat
            m_kiDrain = 7;
            m_damagePercentBonus = KingUtil.PercentToMult(50f); //mult is 1+percent
            m_armorPercentBonus = KingUtil.PercentToMult(50f);
            m_healthRegenPercentBonus = KingUtil.PercentToMult(0f);
            m_chargeMultMod = 1.25f; //not a percent, another stat multiplier
            m_strainMult = 1.4f; //multiplies effect of strain

            m_hairIndex = EHairIndex.SSJ;
            m_ssjhairMaterialOverride = Assets.SSJ_Yellow; //hair color
            m_eyeMaterial = Assets.Eye_Cyan;
            m_textColor = Color.yellow;
            m_kiChargeColor = Color.yellow;

            //misc
            m_powerLevelRequirementToUnlock = 9000; //the power level you need to reach in user's current matchmaking session to unlock this transformation  
            m_isUltraInstinct = false; //for the cancel input

            //cutscenes
            m_hasCutscene = false;
            m_masteredHairMaterialOverride = null; //when mastered, my goal is to pass this variable into any lab made UI I have alongside "mastered"

            m_uniqueSkillName = "Angry Kamehameha"; //this should be set to the transformation's unique skill name
        }
    }

    public class TSuperSaiyan2 : MainTransformationState {
        /// <summary>
        /// SSJ2 reuses SSJ's start aura, start sound, hair index, hair and eye materials and both
        /// colors. Only the looping aura, the two per-form sounds, the stats and the unlock
        /// threshold differ.
        /// </summary>
        public override void InitTransformation() {
            //normal transformation!
            base.InitTransformation();
            //strings/ui
            m_name = "Super Saiyan 2";
            m_abbr = "SSJ2";
            m_isBaseForm = false;

            //visuals
            m_startAura = Assets.AuraStart_SSJ_FX;
            m_cutsceneStartAura = null;
            m_loopingAura = Assets.Aura_SSJ2_FX;

            m_auraSoundID = Sounds.aura_ssj2;
            m_startSoundID = Sounds.transformation;
            m_firstTimeTransformSoundID = Sounds.first_ssj2;
            m_cutsceneStartSoundID = 0;

            //stat
            m_kiDrain = 12;
            m_damagePercentBonus = KingUtil.PercentToMult(100f); //mult is 1+percent
            m_armorPercentBonus = KingUtil.PercentToMult(100f);
            m_healthRegenPercentBonus = KingUtil.PercentToMult(0f);
            m_chargeMultMod = 1.5f; //not a percent, another stat multiplier
            m_strainMult = 1.8f; //multiplies effect of strain

            // SSJ2 keeps the SSJ hair index; of the forms here only SSJ3 switches to
            // EHairIndex.SSJ3.
            m_hairIndex = EHairIndex.SSJ;
            m_ssjhairMaterialOverride = Assets.SSJ_Yellow; //hair color
            m_eyeMaterial = Assets.Eye_Cyan;
            m_textColor = Color.yellow;
            m_kiChargeColor = Color.yellow;

            //misc
            m_powerLevelRequirementToUnlock = 100000; //the power level you need to reach in user's current matchmaking session to unlock this transformation  
            m_isUltraInstinct = false; //for the cancel input

            //cutscenes
            m_hasCutscene = false;
            m_masteredHairMaterialOverride = null; //when mastered, my goal is to pass this variable into any lab made UI I have alongside "mastered"

            m_uniqueSkillName = "Ki Blast Barrage"; //this should be set to the transformation's unique skill name
        }
    }

    public class TSuperSaiyan3 : MainTransformationState {
        public override void InitTransformation() {
            //normal transformation!
            base.InitTransformation();
            //strings/ui
            m_name = "Super Saiyan 3";
            m_abbr = "SSJ3";
            m_isBaseForm = false;

            //visuals
            m_startAura = Assets.AuraStart_SSJ_FX;
            m_cutsceneStartAura = null;
            m_loopingAura = Assets.Aura_SSJ3_FX;

            m_auraSoundID = Sounds.aura_ssj3;
            m_startSoundID = Sounds.transformation;
            m_firstTimeTransformSoundID = Sounds.first_ssj3;
            m_cutsceneStartSoundID = 0;

            //stat
            m_kiDrain = 22;
            m_damagePercentBonus = KingUtil.PercentToMult(170f); //mult is 1+percent
            m_armorPercentBonus = KingUtil.PercentToMult(170f);
            m_healthRegenPercentBonus = KingUtil.PercentToMult(0f);
            m_chargeMultMod = 1.8f; //not a percent, another stat multiplier
            // SSJ3 has the highest strain factor in this file, 2.5. God (2.2) and Blue (1.6) sit
            // below it despite larger bonuses, so a later form does not always mean more strain.
            m_strainMult = 2.5f; //multiplies effect of strain

            // This is the only form here that uses the SSJ3 hair index.
            m_hairIndex = EHairIndex.SSJ3;
            m_ssjhairMaterialOverride = Assets.SSJ_Yellow; //hair color
            m_eyeMaterial = Assets.Eye_Cyan;
            m_textColor = Color.yellow;
            m_kiChargeColor = Color.yellow;

            //misc
            m_powerLevelRequirementToUnlock = 1000000; //the power level you need to reach in user's current matchmaking session to unlock this transformation  
            m_isUltraInstinct = false; //for the cancel input

            //cutscenes
            m_hasCutscene = false;
            m_masteredHairMaterialOverride = null; //when mastered, my goal is to pass this variable into any lab made UI I have alongside "mastered"

            m_uniqueSkillName = "Dragon Fist"; //this should be set to the transformation's unique skill name
        }
    }

    public class TSuperSaiyanGod : MainTransformationState {
        /// <summary>
        /// God is the first form with its own start aura rather than AuraStart_SSJ_FX.
        /// </summary>
        public override void InitTransformation() {
            //normal transformation!
            base.InitTransformation();
            //strings/ui
            m_name = "Super Saiyan God";
            m_abbr = "SSG";
            m_isBaseForm = false;

            //visuals
            m_startAura = Assets.AuraStart_SSG_FX;
            m_cutsceneStartAura = null;
            m_loopingAura = Assets.Aura_SSG_FX;

            m_auraSoundID = Sounds.aura_ssg;
            m_startSoundID = Sounds.transformation;
            m_firstTimeTransformSoundID = Sounds.first_ssg;
            m_cutsceneStartSoundID = 0;

            //stat
            m_kiDrain = 30;
            m_damagePercentBonus = KingUtil.PercentToMult(225f); //mult is 1+percent
            // From God on, the armor bonus exceeds the damage bonus: 300 against 225 here, 400
            // against 275 for Blue.
            m_armorPercentBonus = KingUtil.PercentToMult(300f);
            // Only God (20) and Blue (40) give a health regen bonus; every other form passes 0.
            m_healthRegenPercentBonus = KingUtil.PercentToMult(20f);
            m_chargeMultMod = 2.25f; //not a percent, another stat multiplier
            m_strainMult = 2.2f; //multiplies effect of strain

            // God keeps the NORMAL hair index, as the base form does, and differs from it only
            // through the red hair material.
            m_hairIndex = EHairIndex.NORMAL;
            m_ssjhairMaterialOverride = Assets.SSG_Red; //matererial that changes color of hair
            m_eyeMaterial = Assets.Eye_Red;
            m_textColor = Color.red;
            // Here and in Blue the ki charge color comes from CustomColors, while the text color
            // is a built-in Unity Color, so the two need not match.
            m_kiChargeColor = CustomColors.Orange;

            //misc
            m_powerLevelRequirementToUnlock = 5000000; //the power level you need to reach in user's current matchmaking session to unlock this transformation  
            m_isUltraInstinct = false; //for the cancel input

            //cutscenes
            m_hasCutscene = false;
            m_masteredHairMaterialOverride = null; //when mastered, my goal is to pass this variable into any lab made UI I have alongside "mastered"

            m_uniqueSkillName = "God Bind"; //this should be set to the transformation's unique skill name
        }
    }

    public class TSuperSaiyanBlue : MainTransformationState {
        public override void InitTransformation() {
            //normal transformation!
            base.InitTransformation();
            //strings/ui
            m_name = "Super Saiyan Blue";
            m_abbr = "SSB";
            m_isBaseForm = false;

            //visuals
            m_startAura = Assets.AuraStart_SSB_FX;
            m_cutsceneStartAura = null;
            m_loopingAura = Assets.Aura_SSB_FX;

            m_auraSoundID = Sounds.aura_ssb;
            m_startSoundID = Sounds.transformation;
            m_firstTimeTransformSoundID = Sounds.first_ssb;
            m_cutsceneStartSoundID = 0;

            //stat
            m_kiDrain = 37;
            m_damagePercentBonus = KingUtil.PercentToMult(275f); //mult is 1+percent
            m_armorPercentBonus = KingUtil.PercentToMult(400f);
            m_healthRegenPercentBonus = KingUtil.PercentToMult(40f);
            m_chargeMultMod = 2.5f; //not a percent, another stat multiplier
            // Blue's strain factor of 1.6 is below SSJ2's 1.8 even though every Blue bonus is
            // higher.
            m_strainMult = 1.6f; //multiplies effect of strain

            // Blue goes back to the SSJ hair index and recolors it through SSB_Blue.
            m_hairIndex = EHairIndex.SSJ;
            m_ssjhairMaterialOverride = Assets.SSB_Blue; //matererial that changes color of hair
            m_eyeMaterial = Assets.Eye_Cyan;
            m_textColor = Color.cyan;
            m_kiChargeColor = CustomColors.LightBlue;

            //misc
            m_powerLevelRequirementToUnlock = 20000000; //the power level you need to reach in user's current matchmaking session to unlock this transformation  
            m_isUltraInstinct = false; //for the cancel input

            //cutscenes
            m_hasCutscene = false;
            m_masteredHairMaterialOverride = null; //when mastered, my goal is to pass this variable into any lab made UI I have alongside "mastered"

            m_uniqueSkillName = "God Fist Kamehameha"; //this should be set to the transformation's unique skill name
        }
    }
}
