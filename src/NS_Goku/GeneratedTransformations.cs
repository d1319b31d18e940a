/*
 * Defines the concrete transformation forms and the factory that builds them. Each form overrides
 * InitTransformation, which runs from the base constructor, and fills in its name, effects,
 * sounds, stat multipliers and visuals after calling its base version. The base version sets the
 * shared defaults that the form then overrides. GenerateAllTransformations builds one instance of
 * every form for the loaded bank. GenerateTransformation builds a fresh instance from a single
 * index, so the bank can recreate forms for each run. The two lists must keep the same order,
 * because chosen indexes are positions in the first list and are rebuilt through the second.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
    #region Transformations

    #region Main Forms
    /// <summary>
    /// Main form marked as Ultra Instinct. The bank's sort puts it after every other main form
    /// whatever its unlock requirement, and its stats can be raised at run start relative to the
    /// form just before it.
    /// </summary>
    public class TUltraInstinct : MainTransformationState
    {
        public override void InitTransformation()
        {
            // Runs first so the main-form defaults (type MAIN, standard start sound) are set,
            // letting the lines below replace any of them.
            base.InitTransformation();

            m_name = "Ultra Instinct";
            m_abbr = "UI";
            m_isBaseForm = false;

            m_startAura = Assets.AuraStart_UI_FX;
            m_cutsceneStartAura = Assets.CutsceneAuraStart_UI_FX;
            m_loopingAura = Assets.Aura_UI_FX;

            m_auraSoundID = Sounds.aura_ssb;
            m_startSoundID = Sounds.transformation_ui;
            m_firstTimeTransformSoundID = Sounds.first_ui;
            m_cutsceneStartSoundID = Sounds.transformation_ui_cutscene;

            // No ki drain, so GetKiDrainWithMastery returns zero for this form at any mastery
            // level.
            m_kiDrain = 0;
            // These three percentages are only starting values; SetupRuntimeUltraInstinctValues
            // may raise them on the runtime copy, never lower them.
            m_damagePercentBonus = KingUtil.PercentToMult(300f);

            m_armorPercentBonus = KingUtil.PercentToMult(300f);
            m_healthRegenPercentBonus = KingUtil.PercentToMult(50f);
            m_chargeMultMod = 3f;

            // Highest strain multiplier among the forms defined here (others use 3.1, 1.9 and 2).
            m_strainMult = 5f;

            m_hairIndex = EHairIndex.UI;
            m_ssjhairMaterialOverride = Assets.UI_Silver;
            m_eyeMaterial = Assets.Eye_Silver;

            m_textColor = Color.white;
            m_kiChargeColor = Color.white;

            // 100,000,000 is below SSB3's 150,000,000, yet SortByPLR still orders this form last.
            // At run start this may be raised to twice the preceding form's requirement.
            m_powerLevelRequirementToUnlock = 100000000f;

            m_isUltraInstinct = true;

            // Only this form and nothing else in this file sets a cutscene flag, matching the
            // cutscene aura and cutscene sound assigned above.
            m_hasCutscene = true;

            // Only this form sets a mastered hair material; the others set it to null.
            m_masteredHairMaterialOverride = Assets.UI_White;

            m_uniqueSkillName = "Godly Display";
        }
    }

    /// <summary>
    /// Highest-requirement main form here, so it sorts just before Ultra Instinct whenever both are
    /// chosen.
    /// </summary>
    public class TSuperSaiyanBlue3 : MainTransformationState
    {
        public override void InitTransformation()
        {
            base.InitTransformation();

            m_name = "Super Saiyan Blue 3";
            m_abbr = "SSB3";
            m_isBaseForm = false;

            m_startAura = Assets.AuraStart_SSB_FX;
            // Null aura and zero sound IDs are stored as given and returned unchanged by the
            // MainTransformationState getters.
            m_cutsceneStartAura = null;
            m_loopingAura = Assets.Aura_SSB_FX;

            m_auraSoundID = Sounds.aura_ssb;
            m_startSoundID = Sounds.transformation;
            m_firstTimeTransformSoundID = 0;
            m_cutsceneStartSoundID = 0;

            // Per the mastery rules, this 52 becomes 36.4 once mastered and 13 once perfected.
            m_kiDrain = 52f;
            m_damagePercentBonus = KingUtil.PercentToMult(340f);

            m_armorPercentBonus = KingUtil.PercentToMult(500f);
            m_healthRegenPercentBonus = KingUtil.PercentToMult(60f);
            m_chargeMultMod = 4f;

            m_strainMult = 3.1f;

            m_hairIndex = EHairIndex.SSJ3;
            m_ssjhairMaterialOverride = Assets.SSB_Blue;
            m_eyeMaterial = Assets.Eye_Cyan;

            m_textColor = Color.cyan;
            m_kiChargeColor = CustomColors.LightBlue;

            m_powerLevelRequirementToUnlock = 150000000f;

            m_isUltraInstinct = false;

            m_hasCutscene = false;

            m_masteredHairMaterialOverride = null;

            m_uniqueSkillName = "God Fist Kamehameha";
        }
    }

    /// <summary>
    /// Sorts between SSJ4 (4,000,000) and Ultra Instinct/SSB3 by its 30,000,000 unlock requirement.
    /// </summary>
    public class TSuperSaiyanRose : MainTransformationState
    {
        public override void InitTransformation()
        {
            base.InitTransformation();

            m_name = "Super Saiyan Rose";
            m_abbr = "SSR";
            m_isBaseForm = false;

            m_startAura = Assets.AuraStart_SSR_FX;
            m_cutsceneStartAura = null;
            m_loopingAura = Assets.Aura_SSR_FX;

            m_auraSoundID = Sounds.aura_ssr;
            m_startSoundID = Sounds.transformation;
            m_firstTimeTransformSoundID = 0;
            m_cutsceneStartSoundID = 0;

            // At 42 this drain becomes 29.4 once mastered and 10.5 once perfected.
            m_kiDrain = 42f;
            m_damagePercentBonus = KingUtil.PercentToMult(295f);

            m_armorPercentBonus = KingUtil.PercentToMult(420f);
            m_healthRegenPercentBonus = KingUtil.PercentToMult(45f);
            m_chargeMultMod = 2.75f;

            m_strainMult = 1.9f;

            m_hairIndex = EHairIndex.SSJ;
            m_ssjhairMaterialOverride = Assets.SSR_Rose;
            m_eyeMaterial = Assets.Eye_Rose;

            m_textColor = CustomColors.Purple;
            m_kiChargeColor = CustomColors.Purple;

            m_powerLevelRequirementToUnlock = 30000000f;

            m_isUltraInstinct = false;

            m_hasCutscene = false;

            m_masteredHairMaterialOverride = null;

            m_uniqueSkillName = "Black Kamehameha";
        }
    }

    /// <summary>
    /// Lowest unlock requirement of the forms in this file, so it sorts first among them.
    /// </summary>
    public class TSuperSaiyan4 : MainTransformationState
    {
        public override void InitTransformation()
        {
            base.InitTransformation();

            m_name = "Super Saiyan 4";
            m_abbr = "SSJ4";
            m_isBaseForm = false;

            m_startAura = Assets.AuraStart_SSJ4_FX;
            m_cutsceneStartAura = Assets.CutsceneAuraStart_SSJ4_FX;
            m_loopingAura = Assets.Aura_SSJ4_FX;

            // Leaves the aura sound ID at zero while keeping a first-time sound, unlike the other
            // three main forms here.
            m_auraSoundID = 0;
            m_startSoundID = Sounds.transformation;
            m_firstTimeTransformSoundID = Sounds.first_ssj4;
            m_cutsceneStartSoundID = 0;

            m_kiDrain = 27f;
            m_damagePercentBonus = KingUtil.PercentToMult(200f);

            m_armorPercentBonus = KingUtil.PercentToMult(310f);
            // A zero percentage is passed through PercentToMult like the others, so the regen stat
            // still goes into the bundle with whatever value that yields.
            m_healthRegenPercentBonus = KingUtil.PercentToMult(0f);
            m_chargeMultMod = 2f;

            m_strainMult = 2f;

            // Uses the NONE hair index with black hair and eye materials instead of a coloured
            // override.
            m_hairIndex = EHairIndex.NONE;
            m_ssjhairMaterialOverride = Assets.Base_Black;
            m_eyeMaterial = Assets.Eye_Black;

            m_textColor = Color.yellow;
            m_kiChargeColor = Color.yellow;

            m_powerLevelRequirementToUnlock = 4000000f;

            m_isUltraInstinct = false;

            m_hasCutscene = false;

            m_masteredHairMaterialOverride = null;

            m_uniqueSkillName = "Kamehameha x10";
        }
    }

    #endregion

    #region Kaioken Forms
    /// <summary>
    /// Kaioken entry marked as the base form, with null auras and zero sounds; it is the entry
    /// GetRuntimeKaiokenNoneTransformationIdx looks for.
    /// </summary>
    public class TKaiokenNone : KaiokenTransformationState
    {
        public override void InitTransformation()
        {
            // Sets type KAIOKEN, the kaioken start sound and zero ki drain; the start sound is
            // then cleared to zero just below.
            base.InitTransformation();

            m_name = "Kaioken None";
            m_abbr = "KKN";
            m_isBaseForm = true;

            m_startAura = null;
            m_loopingAura = null;

            m_auraSoundID = 0;
            m_startSoundID = 0;

            m_damagePercentBonus = KingUtil.PercentToMult(0f);

            // A charge modifier of 1 and zero strain keep this entry neutral compared with the
            // tiers after it.
            m_chargeMultMod = 1;
            m_skinColourRedIntensity = 0f;
            m_attackSpeedPercentBonus = KingUtil.PercentToMult(0f);
            m_moveSpeedPercentBonus = KingUtil.PercentToMult(0f);
            m_strainPerSecond = 0f;
        }
    }
    /// <summary>
    /// First kaioken tier. Ki drain stays at the zero set by the base class, since no tier assigns
    /// its own.
    /// </summary>
    public class TKaioken : KaiokenTransformationState
    {
        public override void InitTransformation()
        {
            base.InitTransformation();

            m_name = "Kaioken";
            m_abbr = "KK";
            m_isBaseForm = false;

            // All four tiers share this start aura and differ only in their looping aura.
            m_startAura = Assets.AuraStart_KK_FX;
            m_loopingAura = Assets.Aura_KK_FX;

            m_auraSoundID = 0;
            m_startSoundID = Sounds.aura_kaioken_start;

            m_damagePercentBonus = KingUtil.PercentToMult(20f);

            m_chargeMultMod = 1.1f;
            m_skinColourRedIntensity = 0.3f;
            m_attackSpeedPercentBonus = KingUtil.PercentToMult(30f);
            m_moveSpeedPercentBonus = KingUtil.PercentToMult(20f);
            // Strain per second climbs across the tiers: 0, 1, 1.8, 2.5, 3.5.
            m_strainPerSecond = 1f;
        }
    }
    /// <summary>
    /// Second tier: 45% damage, 60% attack speed, 45% move speed, red tint 0.45.
    /// </summary>
    public class TKaiokenx3 : KaiokenTransformationState
    {
        public override void InitTransformation()
        {
            base.InitTransformation();

            m_name = "Kaioken x3";
            m_abbr = "KKx3";
            m_isBaseForm = false;

            m_startAura = Assets.AuraStart_KK_FX;
            m_loopingAura = Assets.Aura_KKX3_FX;

            m_auraSoundID = 0;
            m_startSoundID = Sounds.aura_kaioken_start;

            m_damagePercentBonus = KingUtil.PercentToMult(45f);

            m_chargeMultMod = 1.33f;
            m_skinColourRedIntensity = 0.45f;
            m_attackSpeedPercentBonus = KingUtil.PercentToMult(60f);
            m_moveSpeedPercentBonus = KingUtil.PercentToMult(45f);
            m_strainPerSecond = 1.8f;
        }
    }
    /// <summary>
    /// Third tier: 80% damage and move speed, 90% attack speed, red tint 0.7.
    /// </summary>
    public class TKaiokenx10 : KaiokenTransformationState
    {
        public override void InitTransformation()
        {
            base.InitTransformation();

            m_name = "Kaioken x10";
            m_abbr = "KKx10";
            m_isBaseForm = false;

            m_startAura = Assets.AuraStart_KK_FX;
            m_loopingAura = Assets.Aura_KKX10_FX;

            m_auraSoundID = 0;
            m_startSoundID = Sounds.aura_kaioken_start;

            m_damagePercentBonus = KingUtil.PercentToMult(80f);

            m_chargeMultMod = 1.75f;
            m_skinColourRedIntensity = 0.7f;
            m_attackSpeedPercentBonus = KingUtil.PercentToMult(90f);
            m_moveSpeedPercentBonus = KingUtil.PercentToMult(80f);
            m_strainPerSecond = 2.5f;
        }
    }
    /// <summary>
    /// Top tier, with the full red tint of 1 and 120% on damage, attack speed and move speed.
    /// </summary>
    public class TKaiokenx20 : KaiokenTransformationState
    {
        public override void InitTransformation()
        {
            base.InitTransformation();

            m_name = "Kaioken x20";
            m_abbr = "KKx20";
            m_isBaseForm = false;

            m_startAura = Assets.AuraStart_KK_FX;
            m_loopingAura = Assets.Aura_KKX20_FX;

            m_auraSoundID = 0;
            m_startSoundID = Sounds.aura_kaioken_start;

            m_damagePercentBonus = KingUtil.PercentToMult(120f);

            m_chargeMultMod = 2.5f;
            m_skinColourRedIntensity = 1f;
            m_attackSpeedPercentBonus = KingUtil.PercentToMult(120f);
            m_moveSpeedPercentBonus = KingUtil.PercentToMult(120f);
            m_strainPerSecond = 3.5f;
        }
    }
    #endregion
    #endregion

    #region Important Static Functions for Generated Transformations
    public static class GeneratedTransformations
    {
        /// <summary>
        /// Position in this array is the loaded index used everywhere in TransformationBank. Each
        /// constructor runs InitTransformation, so every entry arrives fully configured.
        /// </summary>
        public static TransformationState[] GenerateAllTransformations()
        {
            TransformationState[] loadedTransformationStates = new TransformationState[]
            {
            new TBaseForm(),
            new TSuperSaiyan(),
            new TSuperSaiyan2(),
            new TSuperSaiyan3(),
            new TSuperSaiyanGod(),
            new TSuperSaiyanBlue(),
            new TUltraInstinct(),
            new TSuperSaiyanBlue3(),
            new TSuperSaiyanRose(),
            new TSuperSaiyan4(),
            new TKaiokenNone(),
            new TKaioken(),
            new TKaiokenx3(),
            new TKaiokenx10(),
            new TKaiokenx20(),
            };

            return loadedTransformationStates;
        }

        /// <summary>
        /// Same order as GenerateAllTransformations. For example, index 8 yields a new
        /// TSuperSaiyanRose with fresh RuntimeValues.
        /// </summary>
        public static TransformationState GenerateTransformation(int idx)
        {
            switch (idx)
            {
                case 0:
                    return new TBaseForm();
                case 1:
                    return new TSuperSaiyan();
                case 2:
                    return new TSuperSaiyan2();
                case 3:
                    return new TSuperSaiyan3();
                case 4:
                    return new TSuperSaiyanGod();
                case 5:
                    return new TSuperSaiyanBlue();
                case 6:
                    return new TUltraInstinct();
                case 7:
                    return new TSuperSaiyanBlue3();
                case 8:
                    return new TSuperSaiyanRose();
                case 9:
                    return new TSuperSaiyan4();
                case 10:
                    return new TKaiokenNone();
                case 11:
                    return new TKaioken();
                case 12:
                    return new TKaiokenx3();
                case 13:
                    return new TKaiokenx10();
                case 14:
                    return new TKaiokenx20();
                // Any index outside 0 to 14, including -1, yields null;
                // SetupRuntimeTransformations skips such entries.
                default:
                    return null;
            }
        }
    }
    #endregion
}
