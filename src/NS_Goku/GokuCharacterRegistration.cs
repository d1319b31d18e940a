/*
 * Registers the Goku character with the shared character-mod framework. The constructor does all
 * setup in a fixed order: assets, then name data, then the base registration, projectiles, hook
 * subscriptions, the valid-transformation list and a duo skill. The protected overrides supply the
 * per-character pieces to CharacterRegistrationBase: components on the body prefabs, skill
 * variants, passive text, base stats, death and ready-up voices, and the menu display. The one
 * piece of state shared by the constructor and the transformation hook is m_cachedCharacterName,
 * which lets a hook that fires for any character act only for this one.
 */
using NS_KingModUtilities;
using RoR2;
using R2API;
using UnityEngine;

namespace NS_Goku
{
    public class GokuCharacterRegistration : CharacterRegistrationBase
    {
        public static string CharacterName = "Goku";
        /// <summary>
        /// Name of the asset loaded from GokuAssets.LocalAssetBundle, both in the constructor and
        /// for the menu display, so it must match an asset in that bundle.
        /// </summary>
        public static string CharacterAssetPrefabName = "goku_obj";
        public static string CharacterPrefabName = "GokuBody";

        public GokuCharacterRegistration() : base()
        {
            MainPlugin.DebugLog("GokuCharacterRegistration Constructed!");

            // Must run before any GokuAssets member is read, because the bundle and the icon used
            // on the following lines come from it.
            GokuAssets.PopulateAssets();

            // The name data is stored first because the GetCharacterNameData lookup at the end of
            // the constructor reads this entry back by name.
            CharacterModDataManager.AddCharacterNameData(CharacterName, CharacterAssetPrefabName, CharacterPrefabName);
            // Kept on the instance so SetupDefaultRuntimeTransformationIndexes_Hook can tell
            // whether the name it receives is this character's.
            m_cachedCharacterName = CharacterName;

            // Loaded here for RegisterCharacter; CallSpawnCharacterMenuDisplay loads the same
            // asset again by the same name.
            var characterAssetPrefab = GokuAssets.LocalAssetBundle.LoadAsset<GameObject>(CharacterAssetPrefabName);

            RegisterCharacter(CharacterName, typeof(GokuCharacterModelSwap), GokuAssets.GokuIcon.texture, characterAssetPrefab, 2, 2, 2, 2, 8);

            SetupProjectiles();

            // The bank's delegate is shared, so the hook receives a character name and does its
            // own filtering.
            TransformationBank.SetupDefaultRuntimeTransformationIndexes_Delegate += SetupDefaultRuntimeTransformationIndexes_Hook;

            // Adds the Kaioken strain bar to the HUD; UI_Kaioken.AddUIElement_Hook places it in
            // the bottom-left cluster.
            UIManager.s_delegate_AddAdditionalUIElements += UI_Kaioken.AddUIElement_Hook;

            // The ref binds to the method's by-reference return, so the indexes that
            // SetupValidTransformationIndexes adds go into the stored entry and not into a copy.
            SetupValidTransformationIndexes(ref CharacterModDataManager.GetCharacterNameData(m_cachedCharacterName));

            // Registers this character's side of the duo skill under the shared key
            // "DuoFinalKamehamehaSkill", paired with the DuoFinalKamehamehaSkill_Goku type.
            DuoSkillManager.AddDuoSkillRegistration("DuoFinalKamehamehaSkill", CharacterName, typeof(DuoFinalKamehamehaSkill_Goku));
        }

        /// <summary>
        /// Fills the runtime transformation list with twelve entries in the order written: Base
        /// Form, six main forms, then five Kaioken entries starting with "Kaioken None". This list
        /// differs from SetupValidTransformationIndexes: Base Form and the Kaioken entries appear
        /// only here, while Super Saiyan God 3, Blue 3, Rose and 4 are valid main forms but are not
        /// added by default.
        /// </summary>
        private void SetupDefaultRuntimeTransformationIndexes_Hook(string characterName)
        {
            if (m_cachedCharacterName == characterName)
            {
                TransformationBank.AddChosenRuntimeTransformationIndex_Unsorted(TransformationBank.FindLoadedTransformationIndex("Base Form"));
                TransformationBank.AddChosenRuntimeTransformationIndex_Unsorted(TransformationBank.FindLoadedTransformationIndex("Super Saiyan"));
                TransformationBank.AddChosenRuntimeTransformationIndex_Unsorted(TransformationBank.FindLoadedTransformationIndex("Super Saiyan 2"));
                TransformationBank.AddChosenRuntimeTransformationIndex_Unsorted(TransformationBank.FindLoadedTransformationIndex("Super Saiyan 3"));
                TransformationBank.AddChosenRuntimeTransformationIndex_Unsorted(TransformationBank.FindLoadedTransformationIndex("Super Saiyan God"));
                TransformationBank.AddChosenRuntimeTransformationIndex_Unsorted(TransformationBank.FindLoadedTransformationIndex("Super Saiyan Blue"));
                TransformationBank.AddChosenRuntimeTransformationIndex_Unsorted(TransformationBank.FindLoadedTransformationIndex("Ultra Instinct"));
                TransformationBank.AddChosenRuntimeTransformationIndex_Unsorted(TransformationBank.FindLoadedTransformationIndex("Kaioken None"));
                TransformationBank.AddChosenRuntimeTransformationIndex_Unsorted(TransformationBank.FindLoadedTransformationIndex("Kaioken"));
                TransformationBank.AddChosenRuntimeTransformationIndex_Unsorted(TransformationBank.FindLoadedTransformationIndex("Kaioken x3"));
                TransformationBank.AddChosenRuntimeTransformationIndex_Unsorted(TransformationBank.FindLoadedTransformationIndex("Kaioken x10"));
                TransformationBank.AddChosenRuntimeTransformationIndex_Unsorted(TransformationBank.FindLoadedTransformationIndex("Kaioken x20"));
            }
        }

        /// <summary>
        /// Calls the base first, then adds GokuTransformationData to both the gameplay body and the
        /// display body, while every handler goes on the gameplay body only. UI_Kaioken reads a
        /// TransformationHandler from the object that holds its KaiokenHandler, so those components
        /// need to stay on the same body.
        /// </summary>
        protected override void RegisterComponents(GameObject mainBody, GameObject displayBody, CharacterModData cmd)
        {
            base.RegisterComponents(mainBody, displayBody, cmd);

            mainBody.AddComponent<GokuTransformationData>();
            displayBody.AddComponent<GokuTransformationData>();

            mainBody.AddComponent<GokuTransformationHandler>();
            mainBody.AddComponent<KaiokenHandler>();

            mainBody.AddComponent<GokuNetworkHandler>();

            mainBody.AddComponent<SpiritbombHandler>();

            mainBody.AddComponent<GokuDuoSkillHandler>();
        }

        /// <summary>
        /// Registers eight fixed variants, two in each of the locator's four families. Where a
        /// skill class exposes a ki cost constant (m_startKiCost, BaseKiCost) it is passed as the
        /// last argument; the other calls pass literal values there.
        /// </summary>
        protected override void RegisterSkills(GameObject characterPrefab, SkillLocator locator)
        {
            var primaryFamily = locator.primary.skillFamily;
            var secondaryFamily = locator.secondary.skillFamily;
            var utilityFamily = locator.utility.skillFamily;
            var specialFamily = locator.special.skillFamily;

            Register_Skill(primaryFamily, typeof(GokuMeleeStrikeSkill), "Melee Strike", GokuMeleeStrikeSkill.GetSkillDescription(), BaseAssets.MeleeStrikeSkillIcon, false, 0f);
            Register_Skill(primaryFamily, typeof(TripleKickSkill), "Triple Kick (Legacy)", TripleKickSkill.GetSkillDescription(), BaseAssets.MeleeSkillIcon, false, 0f);
            Register_Skill(secondaryFamily, typeof(KiblastSkill), KiblastSkill.m_skillName, KiblastSkill.GetSkillDescription(), BaseAssets.KiBlastBlueSkillIcon, false, 5f);
            Register_Skill(secondaryFamily, typeof(MeteorCrashSkill), MeteorCrashSkill.m_skillName, MeteorCrashSkill.GetSkillDescription(), BaseAssets.MeleeSkillIcon, false, MeteorCrashSkill.m_startKiCost);
            Register_Skill(utilityFamily, typeof(InstantTransmissionSkill), "Instant Transmission", InstantTransmissionSkill.GetSkillDescription(), BaseAssets.UtilitySkillIcon, true, 25f);
            Register_Skill(utilityFamily, typeof(GokuKichargeSkill), "Ki Charge", GokuKichargeSkill.GetSkillDescription(), BaseAssets.KiChargeSkillIcon, false, 0f);
            Register_Skill(specialFamily, typeof(KamehamehaSkill), "Kamehameha", KamehamehaSkill.GetSkillDescription(), GokuAssets.KamehamehaSkillIcon, true, 30f);
            Register_Skill(specialFamily, typeof(SpiritbombSkill), "Spirit Bomb", SpiritbombSkill.GetSkillDescription(), GokuAssets.SpiritbombSkillIcon, true, 200f);

            //Allow certain skills to be hidden if toggled in Config
            if (MainPlugin.ENABLE_UNIQUE_SKILLS)
            {
                // The prefab must already carry a CharacterModSkillsHandler; GetComponent returns
                // null otherwise, and the cmsh.ultimate reads below would throw.
                var cmsh = characterPrefab.GetComponent<CharacterModSkillsHandler>();

                // Eight more variants, all in the ultimate family, which lives on the mod's own
                // skills handler rather than on the SkillLocator.
                Register_Skill(cmsh.ultimate.skillFamily, typeof(AngryKamehamehaSkill), "Angry Kamehameha", AngryKamehamehaSkill.GetSkillDescription(), GokuAssets.AngryKamehamehaSkillIcon, true, AngryKamehamehaSkill.BaseKiCost);
                Register_Skill(cmsh.ultimate.skillFamily, typeof(KiBlastBarrageSkill), "Ki Blast Barrage", KiBlastBarrageSkill.GetSkillDescription(), GokuAssets.KiBlastBarrageIcon, false, KiBlastBarrageSkill.BaseKiCost);
                Register_Skill(cmsh.ultimate.skillFamily, typeof(DragonFistSkill), "Dragon Fist", DragonFistSkill.GetSkillDescription(), GokuAssets.DragonFistIcon, true, DragonFistSkill.BaseKiCost);
                Register_Skill(cmsh.ultimate.skillFamily, typeof(GodBindSkill), "God Bind", GodBindSkill.GetSkillDescription(), GokuAssets.GodBindSkillIcon, true, GodBindSkill.BaseKiCost);
                Register_Skill(cmsh.ultimate.skillFamily, typeof(GodFistKamehamehaSkill), GodFistKamehamehaSkill.SkillName, GodFistKamehamehaSkill.GetSkillDescription(), GokuAssets.GodFistKamehamehaSkillIcon, true, 300f);
                Register_Skill(cmsh.ultimate.skillFamily, typeof(GodlyDisplaySkill), "Godly Display", GodlyDisplaySkill.GetSkillDescription(), GokuAssets.GodlyDisplayIcon, true, GodlyDisplaySkill.BaseKiCost);
                Register_Skill(cmsh.ultimate.skillFamily, typeof(KamehamehaX10Skill), "Kamehameha x10", KamehamehaX10Skill.GetSkillDescription(), GokuAssets.KamehamehaX10SkillIcon, true, 60f);
                Register_Skill(cmsh.ultimate.skillFamily, typeof(BlackKamehamehaSkill), "Black Kamehameha", BlackKamehamehaSkill.GetSkillDescription(), GokuAssets.BlackKamehamehaSkillIcon, true, 70f);
            }
        }

        protected override void OnCharacterDeath(GameObject characterGO)
        {
            // Death and ready-up both go through MainPlugin.PlayVoiceSoundEvent with an identifier
            // from GokuSounds.
            MainPlugin.PlayVoiceSoundEvent(characterGO, GokuSounds.death_voices, 100);
        }

        protected override void OnCharacterReadyUp(GameObject sourceGo)
        {
            MainPlugin.PlayVoiceSoundEvent(sourceGo, GokuSounds.readyup_voice, 100);
        }

        protected override void SetupProjectiles()
        {
            // Clones a stock game projectile under a new name, and the next two lines configure
            // and register that clone under the same name.
            var kiblastPrefab = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/projectiles/MageLightningBombProjectile"), "KiBlastProjectile");
            MainPlugin.s_projectileRegistrationManager.InitProjectileImpactData(ref kiblastPrefab, true, 0.8f, 1.6f);
            MainPlugin.s_projectileRegistrationManager.CreateNewProjectile("KiBlastProjectile", DamageType.Generic, kiblastPrefab, GokuAssets.KiblastGO, GokuAssets.KiblastExplosion_FX);

            // The spirit bomb projectile is built inside SpiritbombSkill rather than here.
            SpiritbombSkill.SetupSpiritBombProjectile();
        }

        protected override void RegisterPassiveSkillInfo(SkillLocator locator)
        {
            // Key names are read from config when this string is built, so a later rebind does not
            // show in the text until this method runs again. The same transform key is described
            // twice: a tap starts a main transformation and a hold starts a Kaioken one.
            locator.passiveSkill.skillDescriptionToken = $"All skills have no cooldowns; A {MainPlugin.ColorText("Ki", "#03bcff")} resource is used instead!.\nPerform a {MainPlugin.ColorText("Main Transformation", "#FF5400")} by tapping {MainPlugin.ColorText(MainPlugin.Config_TransformKey.Value.ToString(), "#03f4fc")} (View Transformations Tab for more info).\nPerform a {MainPlugin.ColorText("Kaioken Transformation", "#FF5400")} by holding {MainPlugin.ColorText(MainPlugin.Config_TransformKey.Value.ToString(), "#03f4fc")}.\n{MainPlugin.ColorText("Power down", "#FF5400")} by tapping {MainPlugin.ColorText(MainPlugin.Config_PowerDownKey.Value.ToString(), "#03f4fc")}.\n{MainPlugin.ColorText("Fly", "#FF5400")} by holding {MainPlugin.ColorText("Jump", "#03f4fc")}.";
            locator.passiveSkill.skillNameToken = "Saiyan Blood";
            locator.passiveSkill.icon = BaseAssets.TransformationSkillIcon;
        }

        /// <summary>
        /// Adds ten main transformations, Super Saiyan through Super Saiyan 4; Base Form and the
        /// Kaioken forms are left out of this list.
        /// </summary>
        protected override void SetupValidTransformationIndexes(ref CharacterModData cmd)
        {
            cmd.ValidMainTransformationsIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan"));
            cmd.ValidMainTransformationsIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan 2"));
            cmd.ValidMainTransformationsIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan 3"));
            cmd.ValidMainTransformationsIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan God"));
            cmd.ValidMainTransformationsIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan Blue"));
            cmd.ValidMainTransformationsIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Ultra Instinct"));
            cmd.ValidMainTransformationsIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan God 3"));
            cmd.ValidMainTransformationsIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan Blue 3"));
            cmd.ValidMainTransformationsIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan Rose"));
            cmd.ValidMainTransformationsIndexes.Add(TransformationBank.FindLoadedTransformationIndex("Super Saiyan 4"));
        }

        /// <summary>
        /// Per-level values add to the base values for each level above the first, so at level 5
        /// max health is 200 + 26 × 4 = 304 and damage is 12 + 2 × 4 = 20, before items.
        /// </summary>
        protected override void RegisterStats(CharacterBody characterBody)
        {
            characterBody.baseJumpPower = 20f;
            characterBody.baseJumpCount = 2;
            characterBody.baseMaxHealth = 200;

            characterBody.levelMaxHealth = 26f;

            characterBody.baseRegen = 2.1f;
            characterBody.levelRegen = 0.22f;

            characterBody.baseArmor = 18;

            characterBody.baseDamage = 12f;
            characterBody.levelDamage = 2f;

            characterBody.baseMoveSpeed = 9f;
        }

        protected override void CallSpawnCharacterMenuDisplay()
        {
            // Loads the same prefab as the constructor and places the display at the origin.
            SpawnCharacterMenuDisplay(GokuAssets.LocalAssetBundle.LoadAsset<GameObject>(CharacterAssetPrefabName), Vector3.zero);
        }
    }
}
