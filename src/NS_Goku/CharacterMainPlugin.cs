/*
 * Registers a playable modded character with the game through BepInEx. Awake loads assets and
 * config, clones stock prefabs into the body and display, registers skills, stats, RPC actions and
 * two projectiles, then hooks game methods. The hooks send this character's input, jumps, damage,
 * death and loadout panel through custom code and pass every other body to the original method,
 * matching the character by root object name or body prefab name. Networked visuals travel as
 * MessageBase containers: a client calls a server action, the server handler relays it to the
 * other players' client action, and each receiver runs the container's Execute. Projectile impact
 * effects wait in UnregisteredProjectiles until a main menu screen is entered, and only then go
 * into the effect catalog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using EntityStates;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{
    /// <summary>
    /// The BepInDependency attributes make BepInEx load R2API and the MiniRpc library before this
    /// plugin, which Awake needs because it calls PrefabAPI, LoadoutAPI, SurvivorAPI and MiniRpc
    /// straight away. The submodule attribute asks R2API to enable the submodules listed there.
    /// </summary>
    [BepInDependency("com.bepis.r2api")]
    [BepInDependency("dev.wildbook.libminirpc")]
    [BepInPlugin("com.Talnetix.GokuMod", "GokuMod", "2.5.2")]
    [R2API.Utils.R2APISubmoduleDependency("SurvivorAPI", "LoadoutAPI", "EntityAPI", "EffectAPI", "AssetPlus", "PrefabAPI", "CommandHelper")]
    public class CharacterMainPlugin : BaseUnityPlugin
    {
        ///Configs
        public static ConfigEntry<string> Config_TransformKey { get; set; }
        /// <summary>
        /// These static entries stay null until InitConfig runs in Awake, so reading .Value before
        /// then throws; PlayVoiceSoundEvent reads Config_GokuVoiceEnabled, so no voice line may
        /// play earlier.
        /// </summary>
        public static ConfigEntry<string> Config_PowerDownKey { get; set; }
        public static ConfigEntry<string> Config_UniqueSkillKey { get; set; }
        public static ConfigEntry<bool> Config_GokuVoiceEnabled { get; set; }


        /// <summary>
        /// Bind returns the value already stored in the plugin's config file when it has one and
        /// writes the given default otherwise, so a user's edit to the file survives restarts.
        /// </summary>
        private void InitConfig()
        {
            Config_TransformKey = Config.Bind<string>("Input", "Transform Key", "F", "KeyCode for Transformation : Refer to https://docs.unity3d.com/ScriptReference/KeyCode.html");
            Config_PowerDownKey = Config.Bind<string>("Input", "Power Down Key", "X", "KeyCode for Powering Down : Refer to https://docs.unity3d.com/ScriptReference/KeyCode.html");
            Config_UniqueSkillKey = Config.Bind<string>("Input", "Unique Skill Key", "V", "KeyCode for Unique Skill : Refer to https://docs.unity3d.com/ScriptReference/KeyCode.html");
            Config_GokuVoiceEnabled = Config.Bind<bool>("Options", "Enable Goku Voice", true, "Enable/Disable Goku voice lines / Sounds!");
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here, so "F" parses but "f" does not and leaves
        /// Input_TransformKey at its default. This must run after InitConfig, which creates the
        /// entries read here.
        /// </summary>
        private void InitInput()
        {
            //A key name that is not a KeyCode keeps the default key
            if (Enum.TryParse(CharacterMainPlugin.Config_TransformKey.Value, out KeyCode transformKey)) Input_TransformKey = transformKey;
            if (Enum.TryParse(CharacterMainPlugin.Config_PowerDownKey.Value, out KeyCode powerDownKey)) Input_PowerDownKey = powerDownKey;
            if (Enum.TryParse(CharacterMainPlugin.Config_UniqueSkillKey.Value, out KeyCode uniqueSkillKey)) Input_UniqueDownKey = uniqueSkillKey;
        }
        //A helper method for debugging. It is highly recommended to merge all of your debug logs into a single method like this for a more organized file and easier debug toggling.
        public static void DebugLog(string msg)
        {
            //DEBUG_MODE is checked so logs do not spam during normal gameplay in order to increase user performance.
            if (CharacterMainPlugin.DEBUG_MODE)
            {
                // Callers still build the message string even when DEBUG_MODE is off and nothing
                // is written.
                Debug.Log(msg);
            }
        }

        //Projectile Registration
        public struct ProjectileRegistration
        {
            /// <summary>
            /// The name is the key that IsProjectileAlreadyCreated matches on. The EffectDef is the
            /// impact effect that CreateNewProjectile builds and that RegisterProjectiles later
            /// adds to the effect catalog.
            /// </summary>
            public string ProjectileName;
            public EffectDef ProjectileImpactEffectDef;
        }

        public const string MOD_NAME = "GokuMod";

        /// <summary>
        /// Same string as the BepInPlugin GUID; RegisterNetworking also uses it to name the MiniRpc
        /// instance.
        /// </summary>
        public const string MODUID = "com.Talnetix.GokuMod";

        /// <summary>
        /// Used as the body's name token and as the SurvivorDef unlockableName, which
        /// OnSurvivorSelected_Hook compares to tell whether this survivor was picked.
        /// </summary>
        public const string CharacterName = "Goku";
        /// <summary>
        /// Names both the cloned display prefab and the bundle model parented inside it;
        /// OnSurvivorSelected_PlayWaveAnimation finds the model child by this name.
        /// </summary>
        public const string CharacterDisplayName = "Goku_Display";
        /// <summary>
        /// The bundle asset loaded as the display model. FindCorrectAnimator picks the Animator
        /// whose object name contains this string.
        /// </summary>
        public const string CharacterAssetPrefabName = "seph_obj";
        /// <summary>
        /// Names the cloned body prefab. The hooks match this character by checking whether a root
        /// name contains it, which still matches instances Unity names with a (Clone) suffix.
        /// TriggerOriginalTakeDamage and OnTakeDamageEnd compare the master's bodyPrefab name
        /// exactly instead.
        /// </summary>
        public const string CharacterPrefabName = "GokuBody";

        /// <summary>
        /// Six families: indices 0 to 3 are the primary, secondary, utility and special slots, 4
        /// holds the spirit bomb explode skill and 5 the unique skills. CharacterFamilyNames is
        /// sized from this count.
        /// </summary>
        public const int NumOfSkillFamilies = 6;
        public const int BonusSkillFamilyIndex = 4;
        public const int UniqueSkillFamilyIndex = 5;

        /// <summary>
        /// Hex colours that ColorText wraps around description text, for example the Ki word in
        /// skill descriptions and the passive text.
        /// </summary>
        public const string KI_HEX_COLOUR = "#03bcff";
        public const string DAMAGE_HEX_COLOUR = "#E5C962";
        public const string EXTRAINFO_HEX_COLOUR = "#03f4fc";
        public const string TRANSFORMATION_HEX_COLOUR = "#FF5400";
        public const string SKILL_HEX_COLOUR = "#097CFF";

        /// <summary>
        /// CreateNewProjectile adds to the unregistered list, and RegisterProjectiles moves entries
        /// to the registered list once their impact effect is in the effect catalog. Together the
        /// two lists hold every name CreateNewProjectile has accepted.
        /// </summary>
        public static List<ProjectileRegistration> UnregisteredProjectiles = new List<ProjectileRegistration>();
        public static List<ProjectileRegistration> RegisteredProjectiles = new List<ProjectileRegistration>();

        /// <summary>
        /// Searches both lists for an exact, case-sensitive name match. CreateNewProjectile calls
        /// this first, so a second request for the same name returns early instead of adding a
        /// second catalog entry and effect.
        /// </summary>
        public static bool IsProjectileAlreadyCreated(string projectileName)
        {
            bool isProjectileCreated = false;

            foreach (var projectileRegistration in CharacterMainPlugin.UnregisteredProjectiles)
            {
                if (projectileRegistration.ProjectileName == projectileName)//If the prefab has already been loaded (Inside Unregistered list)
                {
                    isProjectileCreated = true;
                    break;//Exit foreach
                }
            }
            // The registered list is searched as well, so a name stays taken after
            // RegisterProjectiles has moved it out of the pending list.
            foreach (var projectileRegistration in CharacterMainPlugin.RegisteredProjectiles)
            {
                if (projectileRegistration.ProjectileName == projectileName)//If the prefab has already been loaded (Inside Registered list)
                {
                    isProjectileCreated = true;
                    break;//Exit foreach
                }
            }

            return isProjectileCreated;
        }

        /// <summary>
        /// Fallback keys, kept when a configured name fails to parse in InitInput. The unique-skill
        /// fallback differs from that entry's config default, so it only applies when the
        /// configured string is not a KeyCode name.
        /// </summary>
        public static KeyCode Input_TransformKey = KeyCode.F;
        public static KeyCode Input_PowerDownKey = KeyCode.X;
        public static KeyCode Input_UniqueDownKey = KeyCode.Mouse3;

        /// <summary>
        /// DEBUG_MODE gates logging, the debug keys in Update and the client-connect hook in Awake.
        /// Awake reads it only once, so turning it on later does not install that hook.
        /// </summary>
        public static bool DEBUG_MODE = false;
        public static bool DEBUG_DISPLAY = false;
        public static bool INFINITE_KI_MODE = false;
        public static bool MAX_POWER_LEVEL = false;//The power level permanently set to max, for training

        /// <summary>
        /// ENABLE_UNIQUE_SKILLS is read both by RegisterSkills, which only then creates the unique
        /// family and slot, and by MainStatePerformInputs_Hack. If it is switched on after
        /// registration, the slot lookup returns null and HandleSkill returns false.
        /// </summary>
        public static bool ENABLE_TRAINING_MENU = true;
        public static bool ENABLE_UNIQUE_SKILLS = true;
        /// <summary>
        /// Set true when this survivor is selected. Set false when another survivor is selected or
        /// when the character select screen is disabled.
        /// </summary>
        public static bool ShowTrainingUI = false;
        public static bool ShowSkinSelectionUI = false;

        /// <summary>
        /// Cleared by the pause-screen OnEnable hook and set again by its OnDisable hook, so it is
        /// false only while the pause screen is up.
        /// </summary>
        public static bool ShowInGameUI = true;
        /// <summary>
        /// Not cached: it reports the current session's single-player state each time it is called.
        /// </summary>
        public static bool UltraInstinctEnabled()
        {
            return RoR2Application.isInSinglePlayer;
        }

        /// <summary>
        /// Both UI objects are created in Awake before the hooks that call into them are added.
        /// </summary>
        private TrainingMenuUI m_trainingMenuUI;
        private SkinSelectionUI m_skinSelectionUI;
        /// <summary>
        /// Holds the character-select header named Overview once RebuildHeaders_Hook finds it. Its
        /// headerName is empty until then, and OnSurvivorSelected_Hook checks that before
        /// relabelling the button.
        /// </summary>
        private HGHeaderNavigationController.Header m_gokuUIHeader;
        /// <summary>
        /// Put on the Overview header's LanguageTextMeshController while this survivor is selected;
        /// picking another survivor puts the Overview token back.
        /// </summary>
        private const string m_gokuUIHeader_NAME = "Transformations";

        /// <summary>
        /// Set by OnSurvivorSelected_Hook from the last selected survivor, and kept unchanged if
        /// the SurvivorDef lookup returns null. It controls the ready voice line and the custom
        /// loadout rebuild.
        /// </summary>
        private bool IsGokuSelected;
        /// <summary>
        /// The original OnEnable runs first; after that the in-game UI flag stays cleared while the
        /// pause screen is shown.
        /// </summary>
        private void PauseScreenController_OnEnable(On.RoR2.UI.PauseScreenController.orig_OnEnable orig, PauseScreenController self)
        {
            orig.Invoke(self);
            ShowInGameUI = false;
        }
        private void PauseScreenController_OnDisable(On.RoR2.UI.PauseScreenController.orig_OnDisable orig, PauseScreenController self)
        {
            orig.Invoke(self);
            ShowInGameUI = true;
        }

        public static Vector2 REFERENCE_WIDTH_HEIGHT = new Vector2(1280.0f, 800.0f);
        /// <summary>
        /// Converts a fraction of the screen width to pixels: 0.25 on a 1920-pixel-wide screen
        /// gives 480.
        /// </summary>
        public static float GetScreenSizeScaledX(float valuePercent)
        {
            return (float)Screen.width * valuePercent;
        }
        /// <summary>
        /// Same for height: 0.5 on an 800-pixel-high screen gives 400.
        /// </summary>
        public static float GetScreenSizeScaledY(float valuePercent)
        {
            return (float)Screen.height * valuePercent;
        }
        /// <summary>
        /// Scales x by width and y by height, so (0.5, 0.5) on 1920 by 1080 gives (960, 540).
        /// </summary>
        public static Vector2 GetScreenSizeScaled(Vector2 value)
        {
            return new Vector2(GetScreenSizeScaledX(value.x), GetScreenSizeScaledY(value.y));
        }

        /// <summary>
        /// The last controller seen by OnSurvivorSelected_Hook. The wave animation reads its
        /// display pads, and the reference stays set after the screen closes.
        /// </summary>
        public static CharacterSelectController characterSelectController = null;

        /// <summary>
        /// Walks every Animator under the root of the body's model animator and returns the last
        /// one whose object name contains CharacterAssetPrefabName, since later matches overwrite
        /// earlier ones. It returns null when cd or its modelAnimator is null or when nothing
        /// matches, so a caller that uses the result directly throws on a miss.
        /// </summary>
        public static Animator FindCorrectAnimator(CharacterDirection cd)
        {
            Animator correctAnim = null;

            if(cd != null && cd.modelAnimator != null)
            {
                Animator[] animators = cd.modelAnimator.transform.root.GetComponentsInChildren<Animator>();

                foreach (Animator a in animators)
                {
                    if(a.name.Contains(CharacterMainPlugin.CharacterAssetPrefabName))
                    {
                        correctAnim = a;
                    }
                }
            }
            return correctAnim;
        }
        /// <summary>
        /// Runs once when BepInEx loads the plugin, and the order matters. Assets come first
        /// because registration reads icons and prefabs from them. Config comes before input
        /// because InitInput reads the entries. Input comes before RegisterCharacter because the
        /// passive description bakes in the key names at that moment, so changing a key later does
        /// not update that text.
        /// </summary>
        private void Awake()
        {
            //Create Asset Bundle
            Assets.PopulateAssets();
            //Init Configs
            InitConfig();
            InitInput();
            //Register the Character
            RegisterCharacter();
            //Register Networking
            RegisterNetworking();

            //Init Transformation Bank
            TransformationBank.InitBank();

            // Created before the character-select and header hooks are added, since those hooks
            // and OnGUI call into these objects.
            m_trainingMenuUI = new TrainingMenuUI();
            m_skinSelectionUI = new SkinSelectionUI();



            // Checked only here, so the replacement hook exists only when DEBUG_MODE is already
            // true at load. Nothing removes it, so it then stays for the whole session.
            if (DEBUG_MODE)
            {
                //Skips the original client connect handling
                On.RoR2.Networking.GameNetworkManager.OnClientConnect += delegate (On.RoR2.Networking.GameNetworkManager.orig_OnClientConnect orig, GameNetworkManager self, NetworkConnection conn)
                {
                    return;
                };
            }

            //Hook Characterselect onSurvivorSelected and onSurvivorPreview for playing hey animation
            On.RoR2.UI.CharacterSelectController.SelectSurvivor += OnSurvivorSelected_Hook;
            // Ready plays the ready voice line, OnDisable clears both mod UI flags, and Start sets
            // up the training menu after the screen's own Start.
            On.RoR2.UI.CharacterSelectController.ClientSetReady += OnClientReady_Hook;
            On.RoR2.UI.CharacterSelectController.OnDisable += OnDisable_CharacterSelectController_Hook;
            On.RoR2.UI.CharacterSelectController.Start += Start_CharacterSelectController_Hook;

            //Hook For transformation menu header text
            On.RoR2.UI.HGHeaderNavigationController.RebuildHeaders += RebuildHeaders_Hook;
            // Copies the current header index into both UIs every frame.
            On.RoR2.UI.HGHeaderNavigationController.LateUpdate += LateUpdate_HGHeaderNavigationController_Hook;

            // Entering a main menu screen is the point where pending projectile impact effects are
            // pushed into the effect catalog.
            On.RoR2.UI.MainMenu.BaseMainMenuScreen.OnEnter += BaseMainMenuScreen_OnEnter_Hook;

            On.RoR2.UI.PauseScreenController.OnDisable += PauseScreenController_OnDisable;
            On.RoR2.UI.PauseScreenController.OnEnable += PauseScreenController_OnEnable;

            //Run start hook for the transformation bank
            Run.onRunStartGlobal += TransformationBank.OnRunStartGlobal_Event;

            ///Psuedo Buff Hooks
            //Inside HealthComponent : TAKE DAMAGE FUNCTIONS
            On.RoR2.HealthComponent.TakeDamage += TakeDamage_Hook;
            // All three damage entry points go through TriggerOriginalTakeDamage, so a dodge or
            // transformation cancels the knockback force as well as the damage.
            On.RoR2.HealthComponent.TakeDamageForce_DamageInfo_bool_bool += TakeDamageForceDamageInfo_Hook;
            On.RoR2.HealthComponent.TakeDamageForce_Vector3_bool_bool += TakeDamageForceVector3_Hook;

            On.EntityStates.GenericCharacterMain.ProcessJump += ProcessJump_Hook;

            ///FOR DETECTING DEATH
            On.RoR2.CharacterDeathBehavior.OnDeath += CharacterDeathBehavior_OnDeath_Hook;

            ///PERFORM INPUTS 
            On.EntityStates.GenericCharacterMain.PerformInputs += GenericCharacterMain_PerformInputs;

            //Rebuild Loadout Hook
            On.RoR2.UI.LoadoutPanelController.Rebuild += LoadoutPanelController_Rebuild_Hook;
            // Activations that carry a null skill are dropped before the original runs.
            On.RoR2.CharacterBody.OnSkillActivated += CharacterBody_OnSkillActivated_Hook;

            //Create New Projectile Networked : KiBlast
            var KiBlastProjectileClone = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/projectiles/MageLightningBombProjectile"), "KiBlastProjectile");
            // Both projectiles start as clones of the same stock lightning bomb prefab. Impact
            // data must be set before CreateNewProjectile, because that method attaches the effect
            // to whichever impact component InitProjectileImpactData left on the clone. Passing
            // true here replaces the area blast with a single-target impact.
            InitProjectileImpactData(ref KiBlastProjectileClone, true, KiblastSkill.kibastCollisionRadius);
            CreateNewProjectile("KiBlastProjectile", DamageType.Generic, KiBlastProjectileClone, Assets.KiblastGO, Assets.KiblastExplosion_FX);


            //Create New Projectile Networked : SPIRITBOMB
            var SpiritBombProjectileClone = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/projectiles/MageLightningBombProjectile"), "SpiritbombProjectile");
            // The spirit bomb keeps the area blast (singleTarget false) and gets
            // SpiritBombProjectile added before impact setup and registration.
            SpiritBombProjectileClone.AddComponent<SpiritBombProjectile>();
            InitProjectileImpactData(ref SpiritBombProjectileClone, false, SpiritbombSkill.spiritbombBaseCollisionRadius);
            CreateNewProjectile("SpiritbombProjectile", DamageType.Generic, SpiritBombProjectileClone, Assets.SpiritbombGO, Assets.SpiritbombExplosionFX);
        }

        /// <summary>
        /// The original runs only for a non-null skill; a null one is ignored.
        /// </summary>
        private void CharacterBody_OnSkillActivated_Hook(On.RoR2.CharacterBody.orig_OnSkillActivated orig, CharacterBody self, GenericSkill skill)
        {
            if (skill != null)
            {
                orig.Invoke(self, skill);
            }
        }

        /// <summary>
        /// Rebuilds the loadout rows by hand through reflection, because the rows list, the Row
        /// type and its factory are not public. It destroys the current rows, reads the display
        /// data's body index and adds one row per slot built by Row.FromSkillSlot. Only the first
        /// four GenericSkill components, indices 0 to 3, get a row, so further slots on the body,
        /// such as those RegisterSkills adds by hand, get none.
        /// </summary>
        private void LoadoutPanelController_Rebuild_Custom(LoadoutPanelController self)
        {
            Reflection.InvokeMethod(self, "DestroyRows", new object[] { });
            LoadoutPanelController.DisplayData currentDisplayData = Reflection.GetFieldValue<LoadoutPanelController.DisplayData>(self, "currentDisplayData");
            Type rowType = R2API.Utils.Reflection.GetNestedTypeCached(typeof(LoadoutPanelController), "Row");
            object rows = self.GetType().GetField("rows", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(self);

            CharacterBody characterBody = BodyCatalog.GetBodyPrefabBodyComponent(currentDisplayData.bodyIndex);
            // If the body index has no prefab body, the panel is left with no rows, because
            // DestroyRows has already run.
            if (characterBody != null)
            {
                List<GenericSkill> genericSkills = GetComponentsCache<GenericSkill>.GetGameObjectComponents(characterBody.gameObject);
                for (int i = 0; i < 4; i++)
                {
                    GenericSkill skillSlot = genericSkills[i];
                    // FromSkillSlot is static, so the first Invoke argument is ignored. The
                    // argument array must match its parameters in order: panel, body index, slot
                    // index, slot.
                    object row = rowType.GetMethod("FromSkillSlot", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Invoke("FromSkillSlot", new object[] { self, currentDisplayData.bodyIndex, i, skillSlot });
                    (rows as IList).Add(row);
                }
            }
        }
        /// <summary>
        /// Replaces the rebuild whenever the last selected survivor was this character, whatever
        /// body the panel is showing. In every other case the original runs.
        /// </summary>
        private void LoadoutPanelController_Rebuild_Hook(On.RoR2.UI.LoadoutPanelController.orig_Rebuild orig, LoadoutPanelController self)
        {
            if (IsGokuSelected)
            {
                LoadoutPanelController_Rebuild_Custom(self);
                return;
            }
            orig.Invoke(self);
        }

        /// <summary>
        /// Moves the point so the pivot is at the origin, rotates it, then moves it back. With
        /// point (2,0,0), pivot (1,0,0) and 90 degrees about Y, the offset (1,0,0) becomes
        /// (0,0,-1), giving (1,0,-1).
        /// </summary>
        public static Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle)
        {
            return angle * (point - pivot) + pivot;
        }

        /// <summary>
        /// Reaches only ZenkaiHandler's counter; static fields in this class, such as the UI flags,
        /// are left as they are.
        /// </summary>
        public static void ResetStaticCharacterValues()
        {
            // Reset Transformation Counter so it properly checks when to add Zenkai Bonus
            ZenkaiHandler.ResetZenkaiBoostCounter();
        }

        ///
        /// Perform Input functions, replacing the default skill input handling
        ///
        /// 
        /// Helper function for skill input performing
        /// 
        public static bool MainStatePerformInput_HandleSkill(GenericSkill skillSlot, bool isDown, bool justPressed)
        {
            // Returns whether the slot started its skill. A slot fires on the frame its key is
            // first pressed, and while held only if its skill def does not set mustKeyPress. A
            // null or destroyed slot returns false through Unity's bool conversion.
            bool retValue = false;

            if (!skillSlot)
            {
                return false;
            }

            // Example: Instant Transmission is registered with mustKeyPress true, so holding its
            // key fires it once on the press frame. Kiblast is registered false, so holding its
            // key calls ExecuteIfReady again every frame.
            if (justPressed || (isDown && !skillSlot.mustKeyPress))
            {
                retValue = skillSlot.ExecuteIfReady();
            }

            return retValue;
        }

        //MainState (Goku)
        public static bool MainStatePerformInputs_Hack(InputBankTest inputBank, SkillLocator skillLocator, EntityStateMachine entityStateMachine, bool isAuthority)
        {
            // Stands in for GenericCharacterMain.PerformInputs on this character and returns true
            // if any skill started. Only the authority acts, so remote copies of the body do
            // nothing here. The unique skill reads the configured key straight from Unity's Input,
            // not from the input bank.
            bool retValue = false;

            if (isAuthority)
            {
                if (skillLocator != null)
                {
                    /// Unique Skill
                    if (CharacterMainPlugin.ENABLE_UNIQUE_SKILLS)
                    {
                        // The unique slot is only tried when the body's TransformationHandler
                        // allows it this frame; a body without that handler skips the unique slot.
                        TransformationHandler transformationHandler = inputBank.GetComponent<TransformationHandler>();
                        if (transformationHandler != null && transformationHandler.CanUseUniqueTransformationSkill())
                        {
                            // Unique Skill
                            var keyHeld = Input.GetKey(CharacterMainPlugin.Input_UniqueDownKey);
                            var keyDown = Input.GetKeyDown(CharacterMainPlugin.Input_UniqueDownKey);

                            // Looks up the unique slot by the family name RegisterSkills stored at
                            // index 5. If that family was never created the result is null and
                            // HandleSkill returns false.
                            var specialSkillSlot = skillLocator.FindSkillByFamilyName(CharacterMainPlugin.CharacterFamilyNames[CharacterMainPlugin.UniqueSkillFamilyIndex]);
                            retValue |= CharacterMainPlugin.MainStatePerformInput_HandleSkill(specialSkillSlot, keyHeld, keyDown);
                        }
                    }

                    /// Perform Non/Unique Skills

                    if (!retValue)
                    {
                        // If the unique skill started, the four normal slots are skipped this
                        // frame. Otherwise all four are tried in turn, even after one succeeds,
                        // and |= keeps any success.
                        retValue |= CharacterMainPlugin.MainStatePerformInput_HandleSkill(skillLocator.primary, inputBank.skill1.down, inputBank.skill1.justPressed);
                        retValue |= CharacterMainPlugin.MainStatePerformInput_HandleSkill(skillLocator.secondary, inputBank.skill2.down, inputBank.skill2.justPressed);
                        retValue |= CharacterMainPlugin.MainStatePerformInput_HandleSkill(skillLocator.utility, inputBank.skill3.down, inputBank.skill3.justPressed);
                        retValue |= CharacterMainPlugin.MainStatePerformInput_HandleSkill(skillLocator.special, inputBank.skill4.down, inputBank.skill4.justPressed);
                    }
                }

                // Matches the exact type CharacterMainState, not its subclasses, and then sets the
                // jump and sprint request fields to false through reflection, since they are not
                // public. When the machine holds any other state, the fields are left alone.
                if (entityStateMachine != null && entityStateMachine.state.GetType() == typeof(CharacterMainState))
                {
                    var objEntityState = entityStateMachine.state as EntityStates.GenericCharacterMain;
                    if (objEntityState != null)
                    {
                        Reflection.SetFieldValue(objEntityState, "jumpInputReceived", false);
                        Reflection.SetFieldValue(objEntityState, "sprintInputReceived", false);
                    }
                }
            }

            return retValue;
        }
        /// <summary>
        /// Sends every body whose root name contains CharacterPrefabName to
        /// MainStatePerformInputs_Hack and skips the original for it; all other bodies run the
        /// original. Authority comes from the state machine's networker.
        /// </summary>
        private void GenericCharacterMain_PerformInputs(On.EntityStates.GenericCharacterMain.orig_PerformInputs orig, GenericCharacterMain self)
        {
            if (self.outer.transform.root.name.Contains(CharacterMainPlugin.CharacterPrefabName))
            {
                MainStatePerformInputs_Hack(self.outer.commonComponents.inputBank, self.outer.commonComponents.skillLocator, self.outer, self.outer.networker.hasAuthority);
                return;
            }
            orig.Invoke(self);
        }

        /// CharacterDeathBehavior.OnDeath() is called when the Synced Health Component says that they need to die only if they have the networking authority of the body
        private void CharacterDeathBehavior_OnDeath_Hook(On.RoR2.CharacterDeathBehavior.orig_OnDeath orig, CharacterDeathBehavior self)
        {
            // The original runs first. For this character, only the copy with network authority
            // increments the zenkai counter, so a death is counted once. The death voice plays on
            // each instance this runs on, subject to the voice setting.
            orig.Invoke(self);

            if (self.transform.root.name.Contains(CharacterMainPlugin.CharacterPrefabName))
            {
                var networkHandler = self.transform.root.GetComponentInChildren<NetworkHandler>();
                var zenkaiHandler = self.transform.root.GetComponentInChildren<ZenkaiHandler>();
                if (networkHandler != null && networkHandler.hasAuthority)
                {
                    zenkaiHandler.IncrementZenkaiBoostCounter();
                }


                PlayVoiceSoundEvent(self.gameObject, Sounds.death_voices, 100);
            }
        }

        /// <summary>
        /// Detects a jump by comparing the motor's jumpCount before and after the original. A count
        /// going from 0 to 1 is a ground jump and only plays the jump sound. A count going from 1
        /// to 2 happens mid-air and also crossfades the Jump state on layer 0 over 0.1 s. The count
        /// is read for every body, but only this character reacts.
        /// </summary>
        private void ProcessJump_Hook(On.EntityStates.GenericCharacterMain.orig_ProcessJump orig, GenericCharacterMain self)
        {
            //Before Original Jump Code
            var jumpCount = 0;
            if (self != null && self.outer != null && self.outer.commonComponents.characterMotor != null)
            {
                jumpCount = self.outer.commonComponents.characterMotor.jumpCount;//Gets jumpcount
            }

            orig.Invoke(self);//Invoke the original Jump Code

            //After Original Jump Code
            if (self != null && self.outer != null && self.outer.commonComponents.characterMotor != null && self.outer.transform.root.name.Contains(CharacterMainPlugin.CharacterPrefabName))
            {
                if (self.outer.commonComponents.characterMotor.jumpCount > jumpCount)//We Jumped
                {
                    //Play Jump Sound
                    PlaySoundEvent(self.outer.gameObject, Sounds.jump);

                    //Double Jump Animation
                    if (jumpCount > 0)
                    {
                        AnimatorPlayAnimation(FindCorrectAnimator(self.outer.commonComponents.characterDirection), "Jump", 0.1f, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false to cancel the original damage or force call, and only this character can
        /// cancel: its master must have an inventory and a bodyPrefab named exactly
        /// CharacterPrefabName. The body must also have neither the PoweringUp buff nor DeathMark.
        /// Damage flagged NoDodge returns false before the dodge check. Otherwise
        /// TransformationHandler decides whether the hit is dodged or turned into a transformation.
        /// Every other case returns true and the original runs.
        /// </summary>
        private bool TriggerOriginalTakeDamage(HealthComponent self, DamageInfo damageInfo)
        {
            var charMaster = self.body.master;
            if (charMaster && charMaster.inventory && charMaster.bodyPrefab.name == CharacterMainPlugin.CharacterPrefabName)
            {


                if (self.body != null && !self.body.HasBuff((BuffIndex)CustomBuffs.PoweringUp_BuffIndex) && !self.body.HasBuff(BuffIndex.DeathMark))
                {
                    //Bypass dodge if damage hits a special damage type, used for KiDash
                    if (damageInfo != null && damageInfo.damageType.HasFlag((DamageType)DamageTypes.NoDodge))
                    {
                        return false;
                    }

                    //Dodge Or Transform
                    TransformationHandler transformationHandler = self.body.transform.root.GetComponentInChildren<TransformationHandler>();
                    if (transformationHandler != null && transformationHandler.HandleTakeDamage_DodgeOrTransform(self, damageInfo))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// This force overload has no DamageInfo, so it passes null: the NoDodge check is skipped
        /// and the handler receives null. All three hooks call OnTakeDamageEnd even when the
        /// original was skipped, so every damage or force call is followed by a death check.
        /// </summary>
        private void TakeDamageForceVector3_Hook(On.RoR2.HealthComponent.orig_TakeDamageForce_Vector3_bool_bool orig, HealthComponent self, Vector3 force, bool alwaysApply, bool disableAirControlUntilCollision)
        {
            ///Detect whether we are Seph and cancel original method ///
            if (TriggerOriginalTakeDamage(self, null))
            {
                orig.Invoke(self, force, alwaysApply, disableAirControlUntilCollision);//TakeDamageForce(Vector3, bool, bool)
            }

            ///PostEvent///
            OnTakeDamageEnd(self);
        }
        private void TakeDamageForceDamageInfo_Hook(On.RoR2.HealthComponent.orig_TakeDamageForce_DamageInfo_bool_bool orig, HealthComponent self, DamageInfo damageInfo, bool alwaysApply, bool disableAirControlUntilCollision)
        {
            ///Detect whether we are Seph and cancel original method ///
            if (TriggerOriginalTakeDamage(self, damageInfo))
            {
                orig.Invoke(self, damageInfo, alwaysApply, disableAirControlUntilCollision);//TakeDamageForce(DamageInfo, bool, bool)
            }

            ///PostEvent///
            OnTakeDamageEnd(self);
        }
        private void TakeDamage_Hook(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo)
        {
            ///Detect whether we are Seph and cancel original method ///
            if (TriggerOriginalTakeDamage(self, damageInfo))
            {
                orig.Invoke(self, damageInfo);//TakeDamage()
            }

            ///PostEvent///
            OnTakeDamageEnd(self);
        }

        /// <summary>
        /// For this character only, a body found not alive has its Death state played on layer 0
        /// from the start and its transformations reset with both flags true. The check runs on
        /// every damage or force call that reaches such a body.
        /// </summary>
        private void OnTakeDamageEnd(HealthComponent self)
        {
            if (self != null && self.body != null)
            {
                var charMaster = self.body.master;
                if (charMaster != null && charMaster.bodyPrefab.name == CharacterMainPlugin.CharacterPrefabName)
                {
                    if (!self.alive)//if not alive (Death)
                    {
                        FindCorrectAnimator(self.transform.root.GetComponentInChildren<CharacterDirection>()).Play("Death", 0, 0);
                        self.transform.root.GetComponent<TransformationHandler>().ResetTransformations(true, true);
                    }
                }
            }
        }

        /// <summary>
        /// The original runs first so currentHeaderIndex is current, then the index is copied to
        /// both UIs each frame.
        /// </summary>
        private void LateUpdate_HGHeaderNavigationController_Hook(On.RoR2.UI.HGHeaderNavigationController.orig_LateUpdate orig, HGHeaderNavigationController self)
        {
            orig.Invoke(self);

            m_trainingMenuUI.m_currentlySelectedHeaderIdx = self.currentHeaderIndex;
            m_skinSelectionUI.m_currentlySelectedHeaderIdx = self.currentHeaderIndex;
        }

        /// <summary>
        /// SetupTrainingMenuUI runs only after the original Start has finished.
        /// </summary>
        private void Start_CharacterSelectController_Hook(On.RoR2.UI.CharacterSelectController.orig_Start orig, CharacterSelectController self)
        {
            orig.Invoke(self);
            m_trainingMenuUI.SetupTrainingMenuUI();
        }

        /// <summary>
        /// Both UI flags are cleared whenever the character select screen is disabled.
        /// </summary>
        private void OnDisable_CharacterSelectController_Hook(On.RoR2.UI.CharacterSelectController.orig_OnDisable orig, CharacterSelectController self)
        {
            orig.Invoke(self);

            CharacterMainPlugin.ShowTrainingUI = false;
            CharacterMainPlugin.ShowSkinSelectionUI = false;
        }

        /// <summary>
        /// Runs every time a main menu screen is entered; after the first call the pending list is
        /// empty, so later calls change nothing.
        /// </summary>
        private void BaseMainMenuScreen_OnEnter_Hook(On.RoR2.UI.MainMenu.BaseMainMenuScreen.orig_OnEnter orig, RoR2.UI.MainMenu.BaseMainMenuScreen self, RoR2.UI.MainMenu.MainMenuController mainMenuController)
        {
            orig.Invoke(self, mainMenuController);


            //At proper part of code
            RegisterProjectiles();
        }

        /// <summary>
        /// After the original rebuild, stores the header named Overview. Each rebuild refreshes the
        /// stored value; if no header has that name, the previous value stays.
        /// </summary>
        private void RebuildHeaders_Hook(On.RoR2.UI.HGHeaderNavigationController.orig_RebuildHeaders orig, HGHeaderNavigationController self)
        {
            orig.Invoke(self);

            foreach (var header in self.headers)
            {
                if (header.headerName == "Overview")
                {
                    m_gokuUIHeader = header;
                    break;
                }
            }
        }
        /// <summary>
        /// Unity may call OnGUI several times per frame for layout and input events; each UI is
        /// drawn only when its own check passes.
        /// </summary>
        void OnGUI()
        {
            RuntimeHierarchyViewer.DrawRuntimeHierarchy();

            if (m_trainingMenuUI.CheckDrawTrainingMenuUI())
            {
                m_trainingMenuUI.DrawTrainingMenuUI();
            }

            if (m_skinSelectionUI.CheckDrawSkinSelectionUI())
            {
                m_skinSelectionUI.DrawSkinSelectionUI();
            }
        }

        /// <summary>
        /// NETWORKING :
        ///     This section of the code is used to network animation playing, body changes and effects so that when owner players trigger them,
        ///     the other players can also see them.
        /// RPC Handling:
        ///     This section handles the received networked messages on each client, calling specific methods dependant on situation.
        ///     The server relays messages to the other players, while clients execute the received message.
        /// </summary>
        // Message Send Routes


        #region Network Functions
        [Server]
        private void RPCHandleServerDamage(RoR2.NetworkUser sender, ServerDamageContainer message)
        {
            // Runs on the server, which applies the damage itself instead of relaying it. Any
            // exception is swallowed without logging.
            try
            {
                message.DealDamage();
            }
            catch (Exception) { }
        }
        [Server]
        private void RPCHandleServerBuff(RoR2.NetworkUser sender, ServerBuffContainer message)
        {
            // Adds the timed buff on the server; failures are swallowed like those of the damage
            // handler.
            try
            {
                message.Execute();
            }
            catch (Exception) { }
        }

        [Server]
        private void RPCHandleServerAnimBool(RoR2.NetworkUser sender, ClientAnimatorBoolContainer message)
        {
            // Relays to every NetworkUser whose netId differs from the sender's, and to all users
            // when sender is null. The server does not apply the value in this handler.
            try
            {
                foreach (NetworkUser networkUser in NetworkUser.readOnlyInstancesList)
                {
                    if (sender == null || sender.netId != networkUser.netId)
                    {
                        NetClientRequestAnimBool.Invoke(message, networkUser);
                    }
                }
            }
            catch (Exception) { }
        }
        [Client]
        private void RPCHandleClientAnimBool(RoR2.NetworkUser user, ClientAnimatorBoolContainer message)
        {
            // Applies the bool to this client's animator for the body. A body without a matching
            // animator throws, and the catch drops the error.
            try
            {
                message.Execute();
            }
            catch (Exception) { }
        }

        [Server]
        private void RPCHandleServerAnimFloat(RoR2.NetworkUser sender, ClientAnimatorFloatContainer message)
        {
            // Float parameters use the same relay as bools: every user except the sender gets the
            // client action.
            try
            {
                foreach (NetworkUser networkUser in NetworkUser.readOnlyInstancesList)
                {
                    if (sender == null || sender.netId != networkUser.netId)
                    {
                        NetClientRequestAnimFloat.Invoke(message, networkUser);
                    }
                }
            }
            catch (Exception) { }
        }
        [Client]
        private void RPCHandleClientAnimFloat(RoR2.NetworkUser user, ClientAnimatorFloatContainer message)
        {
            // Applies the float on the receiving client; errors, including a missing animator, are
            // dropped.
            try
            {
                message.Execute();
            }
            catch (Exception) { }
        }

        [Server]
        private void RPCHandleServerAnimTrigger(RoR2.NetworkUser sender, ClientAnimatorTriggerContainer message)
        {
            // Triggers are relayed the same way, and each other user fires the trigger once when
            // the message arrives.
            try
            {
                foreach (NetworkUser networkUser in NetworkUser.readOnlyInstancesList)
                {
                    if (sender == null || sender.netId != networkUser.netId)
                    {
                        NetClientRequestAnimTrigger.Invoke(message, networkUser);
                    }
                }
            }
            catch (Exception) { }
        }
        [Client]
        private void RPCHandleClientAnimTrigger(RoR2.NetworkUser user, ClientAnimatorTriggerContainer message)
        {
            try
            {
                message.Execute();
            }
            catch (Exception) { }
        }
        [Client]
        private void RPCHandleClientAnimatorPlayAnimation(RoR2.NetworkUser user, AnimatorPlayAnimationContainer message)
        {
            // Plays or crossfades the named state on this client's copy of the body, using the
            // zero-means-instant rule of AnimatorPlayAnimation.
            try
            {
                message.Execute();
            }
            catch (Exception) { }
        }
        [Server]
        private void RPCHandleServerAnimatorPlayAnimation(RoR2.NetworkUser sender, AnimatorPlayAnimationContainer message)
        {
            // Play requests are relayed to every user except the sender.
            try
            {
                foreach (NetworkUser networkUser in NetworkUser.readOnlyInstancesList)
                {
                    if (sender == null || sender.netId != networkUser.netId)
                    {
                        NetClientRequestAnimatorPlayAnimation.Invoke(message, networkUser);
                    }
                }
            }
            catch (Exception) { }
        }
        [Client]
        private void RPCHandleClientGameObjectSpawn(RoR2.NetworkUser user, GameObjectSpawnContainer message)
        {
            // Spawns the effect from this client's own asset bundle, so the spawn only appears
            // where that bundle holds the named asset.
            try
            {
                message.Execute();
            }
            catch (Exception) { }
        }
        [Server]
        private void RPCHandleServerGameObjectSpawn(RoR2.NetworkUser sender, GameObjectSpawnContainer message)
        {
            // Spawn requests are relayed to every user except the sender.
            try
            {
                foreach (NetworkUser networkUser in NetworkUser.readOnlyInstancesList)
                {
                    if (sender == null || sender.netId != networkUser.netId)
                    {
                        NetClientRequestGameObjectSpawn.Invoke(message, networkUser);
                    }
                }
            }
            catch (Exception) { }
        }
        [Client]
        private void RPCHandleClientBodyChangeMain(RoR2.NetworkUser user, BodyChangeMainContainer message)
        {
            // In single player this returns before Execute, so a main body change received through
            // this action is not applied there.
            if (RoR2Application.isInSinglePlayer)
            {
                return;
            }

            try
            {
                DebugLog("RPCHandleClientBodyChangeMain");
                message.Execute();
            }
            catch (Exception) { }
        }
        [Server]
        private void RPCHandleServerBodyChangeMain(RoR2.NetworkUser sender, BodyChangeMainContainer message)
        {
            // Main body changes are relayed to every user except the sender.
            try
            {
                foreach (NetworkUser networkUser in NetworkUser.readOnlyInstancesList)
                {
                    if (sender == null || sender.netId != networkUser.netId)
                    {
                        NetClientBodyChangeMain.Invoke(message, networkUser);
                    }
                }
            }
            catch (Exception) { }
        }
        [Client]
        private void RPCHandleClientBodyChangeKaioken(RoR2.NetworkUser user, BodyChangeKaiokenContainer message)
        {
            // Applies the kaioken tint on this client through the body's CharacterModelSwap.
            try
            {
                message.Execute();
            }
            catch (Exception) { }
        }
        [Server]
        private void RPCHandleServerBodyChangeKaioken(RoR2.NetworkUser sender, BodyChangeKaiokenContainer message)
        {
            // Kaioken changes are relayed to every user except the sender.
            try
            {
                foreach (NetworkUser networkUser in NetworkUser.readOnlyInstancesList)
                {
                    if (sender == null || sender.netId != networkUser.netId)
                    {
                        NetClientBodyChangeKaioken.Invoke(message, networkUser);
                    }
                }
            }
            catch (Exception) { }
        }
        [Client]
        private void RPCHandleClientTransformationAura(RoR2.NetworkUser user, TransformationAuraContainer message)
        {
            // Changes the looping aura on this client's copy of the body.
            try
            {
                message.Execute();
            }
            catch (Exception) { }
        }
        [Server]
        private void RPCHandleServerTransformationAura(RoR2.NetworkUser sender, TransformationAuraContainer message)
        {
            // Aura changes are relayed to every user except the sender.
            try
            {
                foreach (NetworkUser networkUser in NetworkUser.readOnlyInstancesList)
                {
                    if (sender == null || sender.netId != networkUser.netId)
                    {
                        NetClientTransformationAura.Invoke(message, networkUser);
                    }
                }
            }
            catch (Exception) { }
        }

        [Client]
        private void RPCHandleClientSpiritBombData(RoR2.NetworkUser user, SpiritBombDataContainer message)
        {
            // Hands the latest spirit bomb scale to this client's SpiritbombHandler.
            try
            {
                message.Execute();
            }
            catch (Exception) { }
        }
        [Server]
        private void RPCHandleServerSpiritBombData(RoR2.NetworkUser sender, SpiritBombDataContainer message)
        {
            // Unlike the other relays, this one sends the scale to every NetworkUser, the sender
            // included.
            try
            {
                foreach (NetworkUser networkUser in NetworkUser.readOnlyInstancesList)
                {
                    NetClientSpiritBombData.Invoke(message, networkUser);
                }
            }
            catch (Exception) { }
        }
        #endregion

        /// <summary>
        /// Plays animName on layerIdx. A transition time of exactly 0 jumps to the state from its
        /// start, and any other value crossfades over that many seconds. A null animator is
        /// ignored.
        /// </summary>
        public static void AnimatorPlayAnimation(Animator animator, string animName, float transitionTime, int layerIdx)
        {
            if (animator != null)
            {
                if (transitionTime == 0f)
                {
                    animator.Play(animName, layerIdx, 0f);
                    return;
                }
                animator.CrossFadeInFixedTime(animName, transitionTime, layerIdx);
            }
        }

        #region Message Send Classes
        //Deals damage - TO BE SENT SERVER ONLY - NetRequestDoDamage
        public class ServerDamageContainer : MessageBase
        {
            /// <summary>
            /// Sent to the server through NetRequestDoDamage. Only the DamageInfo fields written in
            /// Serialize travel, so fields such as the inflictor or proc chain arrive with their
            /// DamageInfo defaults.
            /// </summary>
            private HealthComponent _healthComponent;
            public DamageInfo damageInfo;
            public GameObject enemyGO;
            public ServerDamageContainer(DamageInfo damage, GameObject enemyHurboxGO)
            {
                damageInfo = damage;
                enemyGO = enemyHurboxGO;
            }
            /// <summary>
            /// Zeroes the knockback when the target has a CharacterMotor that is airborne. It then
            /// damages the first HealthComponent on or under the target and raises the hit-enemy
            /// and hit-all events with the same DamageInfo.
            /// </summary>
            public void DealDamage()
            {
                var enemyMotor = enemyGO.GetComponent<CharacterMotor>();
                if(enemyMotor != null && enemyMotor.isGrounded==false)
                {
                    damageInfo.force = Vector3.zero;
                }
                _healthComponent = enemyGO.GetComponentInChildren<HealthComponent>();
                _healthComponent.TakeDamage(this.damageInfo);
                GlobalEventManager.instance.OnHitEnemy(this.damageInfo, _healthComponent.gameObject);
                GlobalEventManager.instance.OnHitAll(this.damageInfo, _healthComponent.gameObject);
            }

            //network serializing //networks the passed parameters between host and clients
            public override void Deserialize(NetworkReader reader)
            {
                // Reads in exactly the order Serialize writes: attacker, crit, damage, colour,
                // type, force, proc coefficient, position, then the target. A change to one side
                // must be mirrored on the other.
                this.damageInfo = new DamageInfo();
                this.damageInfo.attacker = reader.ReadGameObject();
                this.damageInfo.crit = reader.ReadBoolean();
                this.damageInfo.damage = reader.ReadSingle();
                this.damageInfo.damageColorIndex = reader.ReadDamageColorIndex();
                this.damageInfo.damageType = reader.ReadDamageType();
                this.damageInfo.force = reader.ReadVector3();
                this.damageInfo.procCoefficient = reader.ReadSingle();
                this.damageInfo.position = reader.ReadVector3();

                this.enemyGO = reader.ReadGameObject();
            }
            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(this.damageInfo.attacker);
                writer.Write(this.damageInfo.crit);
                writer.Write(this.damageInfo.damage);
                writer.Write(this.damageInfo.damageColorIndex);
                writer.Write(this.damageInfo.damageType);
                writer.Write(this.damageInfo.force);
                writer.Write(this.damageInfo.procCoefficient);
                writer.Write(this.damageInfo.position);

                writer.Write(this.enemyGO);
            }
        }
        public class ServerBuffContainer : MessageBase
        {
            /// <summary>
            /// The buff index travels as a string. ToString gives the member name, or the number
            /// for an index with no named member, and Enum.Parse accepts both.
            /// </summary>
            public BuffIndex buff;
            public float buffDuration;
            public CharacterBody body;
            public ServerBuffContainer(BuffIndex buff, float buffDuration, CharacterBody body)
            {
                this.buff = buff;
                this.buffDuration = buffDuration;
                this.body = body;
            }
            /// <summary>
            /// Adds the buff for buffDuration seconds to the body resolved from the GameObject that
            /// was sent.
            /// </summary>
            public void Execute()
            {
                this.body.AddTimedBuff(this.buff, this.buffDuration);
            }

            public override void Deserialize(NetworkReader reader)
            {
                this.buff = (BuffIndex)Enum.Parse(typeof(BuffIndex), reader.ReadString());
                this.buffDuration = reader.ReadSingle();
                this.body = reader.ReadGameObject().GetComponent<CharacterBody>();
            }

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(this.buff.ToString());
                writer.Write(this.buffDuration);
                writer.Write(this.body.gameObject);
            }
        }

        public class ServerMagnetContainer : MessageBase
        {
            /// <summary>
            /// Serialize and Deserialize keep the order killTime, orbDuration, spawnPoint,
            /// maxDistanceFromOrb; the type has no Execute.
            /// </summary>
            public float killTime;
            public float orbDuration;
            public Vector3 spawnPoint;
            public float maxDistanceFromOrb;
            public ServerMagnetContainer(float killTime, float orbDuration, Vector3 spawnPos, float maxDistFromOrb)
            {
                this.killTime = killTime;
                this.orbDuration = orbDuration;
                this.spawnPoint = spawnPos;
                this.maxDistanceFromOrb = maxDistFromOrb;
            }

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(killTime);
                writer.Write(orbDuration);
                writer.Write(spawnPoint);
                writer.Write(maxDistanceFromOrb);
            }

            public override void Deserialize(NetworkReader reader)
            {
                this.killTime = reader.ReadSingle();
                this.orbDuration = reader.ReadSingle();
                this.spawnPoint = reader.ReadVector3();
                this.maxDistanceFromOrb = reader.ReadSingle();
            }
        }

        //CLIENT TO CLIENT
        public class ClientAnimatorBoolContainer : MessageBase
        {
            /// <summary>
            /// Only the body object and the values cross the network. Each receiver resolves its
            /// own animator from that object with FindCorrectAnimator.
            /// </summary>
            public GameObject characterDirection;
            public bool animBool;
            public string animName;
            public void Execute()
            {
                Animator correctAnimator = CharacterMainPlugin.FindCorrectAnimator(characterDirection.GetComponent<CharacterDirection>());
                correctAnimator.SetBool(animName, animBool);
            }

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(characterDirection);
                writer.Write(animBool);
                writer.Write(animName);
            }

            public override void Deserialize(NetworkReader reader)
            {
                characterDirection = reader.ReadGameObject();
                animBool = reader.ReadBoolean();
                animName = reader.ReadString();
            }
        }
        public class ClientAnimatorFloatContainer : MessageBase
        {
            /// <summary>
            /// Same layout as the bool container but carries a float; the field order of Serialize
            /// and Deserialize must stay in step.
            /// </summary>
            public GameObject characterDirection;
            public float animFloat;
            public string animName;
            public void Execute()
            {
                Animator correctAnimator = CharacterMainPlugin.FindCorrectAnimator(characterDirection.GetComponent<CharacterDirection>());
                correctAnimator.SetFloat(animName, animFloat);
            }

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(characterDirection);
                writer.Write(animFloat);
                writer.Write(animName);
            }

            public override void Deserialize(NetworkReader reader)
            {
                characterDirection = reader.ReadGameObject();
                animFloat = reader.ReadSingle();
                animName = reader.ReadString();
            }
        }
        public class ClientAnimatorTriggerContainer : MessageBase
        {
            /// <summary>
            /// A trigger carries only the parameter name, with no value.
            /// </summary>
            public GameObject characterDirection;
            public string animName;
            public void Execute()
            {
                Animator correctAnimator = CharacterMainPlugin.FindCorrectAnimator(characterDirection.GetComponent<CharacterDirection>());
                correctAnimator.SetTrigger(animName);
            }

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(characterDirection);
                writer.Write(animName);
            }

            public override void Deserialize(NetworkReader reader)
            {
                characterDirection = reader.ReadGameObject();
                animName = reader.ReadString();
            }
        }

        public class AnimatorPlayAnimationContainer : MessageBase
        {
            /// <summary>
            /// Replays AnimatorPlayAnimation on each receiver with the same transition time and
            /// layer.
            /// </summary>
            public GameObject characterDirectionGO;
            public string animName;
            public float transitionTime;
            public int layerIdx;
            public void Execute()
            {
                AnimatorPlayAnimation(CharacterMainPlugin.FindCorrectAnimator(characterDirectionGO.GetComponent<CharacterDirection>()), animName, transitionTime, layerIdx);
            }

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(characterDirectionGO);
                writer.Write(animName);
                writer.Write(transitionTime);
                writer.Write(layerIdx);
            }

            public override void Deserialize(NetworkReader reader)
            {
                characterDirectionGO = reader.ReadGameObject();
                animName = reader.ReadString();
                transitionTime = reader.ReadSingle();
                layerIdx = reader.ReadInt32();
            }
        }

        public class GameObjectSpawnContainer : MessageBase
        {
            /// <summary>
            /// Spawns a bundle asset by name on each receiver. Lifetime and particle scale only
            /// take effect above 0, so a value of 0 keeps the object forever at its authored size.
            /// </summary>
            public string objToSpawnName;
            public Vector3 objLocation;
            public Quaternion objRotation;
            public float objLifetime;
            public float objParticleScale;
            public void Execute()
            {
                GameObject loadedGOToSpawn = Assets.MainAssetBundle.LoadAsset<GameObject>(objToSpawnName);
                if (loadedGOToSpawn != null)
                {
                    GameObject loadedGOSpawned = CharacterMainPlugin.SpawnGO(loadedGOToSpawn, objLocation, objRotation);
                    if (objLifetime > 0)
                    {
                        GameObject.Destroy(loadedGOSpawned, objLifetime);
                    }
                    if (objParticleScale > 0)
                    {
                        var particles = loadedGOSpawned.GetComponentsInChildren<ParticleSystem>();
                        foreach (ParticleSystem ps in particles)
                        {
                            ParticleSystem.MainModule psMain = ps.main;
                            // Multiplies the constant start size, so a constant of 2 with
                            // objParticleScale 1.5 becomes 3. MainModule is a struct that writes
                            // through to its particle system, so assigning through the local copy
                            // takes effect.
                            psMain.startSize = ps.main.startSize.constant * objParticleScale;
                        }
                    }
                }
                else
                {
                    CharacterMainPlugin.DebugLog("GameObjectSpawnContainer; Can't Spawn FX, Missing : " + objToSpawnName);
                }
            }

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(objToSpawnName);
                writer.Write(objLocation);
                writer.Write(objRotation);
                writer.Write(objLifetime);
                writer.Write(objParticleScale);
            }

            public override void Deserialize(NetworkReader reader)
            {
                objToSpawnName = reader.ReadString();
                objLocation = reader.ReadVector3();
                objRotation = reader.ReadQuaternion();
                objLifetime = reader.ReadSingle();
                objParticleScale = reader.ReadSingle();
            }
        }

        public class BodyChangeMainContainer : MessageBase
        {
            /// <summary>
            /// The hair index travels as an int and is cast back to EHairIndex. The two materials
            /// travel as asset names and are loaded from the bundle on each receiver.
            /// </summary>
            public GameObject GOCharacterModelSwap;
            public int hairIndex;
            public string eyeMaterialAssetName;
            public string ssjHairMaterialAssetName;
            public string transformationABBR;
            public void Execute()
            {
                DebugLog("BodyChangeMainContainer Executed!");
                EHairIndex eHairIndex = (EHairIndex)hairIndex;
                Material eyeMaterial = Assets.MainAssetBundle.LoadAsset<Material>(eyeMaterialAssetName);
                Material ssjHairMaterial = Assets.MainAssetBundle.LoadAsset<Material>(ssjHairMaterialAssetName);
                if (GOCharacterModelSwap != null)
                {
                    CharacterModelSwap charModelSwap = GOCharacterModelSwap.GetComponent<CharacterModelSwap>();
                    if (charModelSwap != null)
                    {
                        charModelSwap.ChangeBodyMain(eHairIndex, eyeMaterial, ssjHairMaterial, transformationABBR);
                    }
                }
            }

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(GOCharacterModelSwap);
                writer.Write(hairIndex);
                writer.Write(eyeMaterialAssetName);
                writer.Write(ssjHairMaterialAssetName);
                writer.Write(transformationABBR);
            }

            public override void Deserialize(NetworkReader reader)
            {
                GOCharacterModelSwap = reader.ReadGameObject();
                hairIndex = reader.ReadInt32();
                eyeMaterialAssetName = reader.ReadString();
                ssjHairMaterialAssetName = reader.ReadString();
                transformationABBR = reader.ReadString();
            }
        }
        public class BodyChangeKaiokenContainer : MessageBase
        {
            public GameObject GOCharacterModelSwap;
            /// <summary>
            /// Red intensity passed to ChangeBodyKaioken on the receiver's CharacterModelSwap.
            /// </summary>
            public float skinColourRedIntensity;
            public void Execute()
            {
                if (GOCharacterModelSwap != null)
                {
                    CharacterModelSwap charModelSwap = GOCharacterModelSwap.GetComponent<CharacterModelSwap>();
                    if (charModelSwap != null)
                    {
                        charModelSwap.ChangeBodyKaioken(this.skinColourRedIntensity);
                    }
                }
            }

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(GOCharacterModelSwap);
                writer.Write(skinColourRedIntensity);
            }

            public override void Deserialize(NetworkReader reader)
            {
                GOCharacterModelSwap = reader.ReadGameObject();
                skinColourRedIntensity = reader.ReadSingle();
            }
        }
        public class TransformationAuraContainer : MessageBase
        {
            /// <summary>
            /// An empty or null aura name becomes a null aura on the receiver. The transformation
            /// type travels as an int and is cast back to ETransformationType.
            /// </summary>
            public GameObject GoTransformationHandler;
            public string loopingAuraAssetName;
            public int transformationType;

            public void Execute()
            {
                if (GoTransformationHandler != null)
                {
                    TransformationHandler trHandler = GoTransformationHandler.GetComponent<TransformationHandler>();
                    if (trHandler != null)
                    {
                        var passedLoopingAura = string.IsNullOrEmpty(this.loopingAuraAssetName) ? null : Assets.MainAssetBundle.LoadAsset<GameObject>(this.loopingAuraAssetName);
                        trHandler.GetComponent<CharacterModelSwap>().ChangeLoopingAura(passedLoopingAura, (ETransformationType)this.transformationType, Vector3.zero);
                    }
                }
            }

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(GoTransformationHandler);
                writer.Write(loopingAuraAssetName);
                writer.Write(transformationType);
            }

            public override void Deserialize(NetworkReader reader)
            {
                GoTransformationHandler = reader.ReadGameObject();
                loopingAuraAssetName = reader.ReadString();
                transformationType = reader.ReadInt32();
            }
        }

        public class SpiritBombDataContainer : MessageBase
        {
            /// <summary>
            /// The latest spirit bomb scale, handed to SpiritbombHandler on each receiver.
            /// </summary>
            public GameObject SpiritBombHandlerGO;
            public float scaleValue;

            public void Execute()
            {
                if (SpiritBombHandlerGO != null)
                {
                    SpiritbombHandler s_Handler = SpiritBombHandlerGO.GetComponent<SpiritbombHandler>();
                    if (s_Handler != null)
                    {
                        s_Handler.SetLatestScaleValue(scaleValue);
                    }
                }
            }

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(SpiritBombHandlerGO);
                writer.Write(scaleValue);
            }

            public override void Deserialize(NetworkReader reader)
            {
                SpiritBombHandlerGO = reader.ReadGameObject();
                scaleValue = reader.ReadSingle();
            }
        }
        #endregion

        /// <summary>
        /// Each action is null until RegisterNetworking assigns it, so calling Invoke before Awake
        /// throws. Damage and buff only have a server action, because the server applies them
        /// itself.
        /// </summary>
        public static MiniRpcLib.Action.IRpcAction<ServerDamageContainer> NetRequestDoDamage = null;
        public static MiniRpcLib.Action.IRpcAction<ServerBuffContainer> NetRequestGiveBuff = null;

        /// <summary>
        /// In each pair, the NetServer action is what a client calls to reach the server, and the
        /// NetClient action is what the server handler uses to relay to the other users.
        /// </summary>
        public static MiniRpcLib.Action.IRpcAction<ClientAnimatorBoolContainer> NetServerRequestAnimBool = null;
        public static MiniRpcLib.Action.IRpcAction<ClientAnimatorBoolContainer> NetClientRequestAnimBool = null;
        public static MiniRpcLib.Action.IRpcAction<ClientAnimatorFloatContainer> NetServerRequestAnimFloat = null;
        public static MiniRpcLib.Action.IRpcAction<ClientAnimatorFloatContainer> NetClientRequestAnimFloat = null;
        public static MiniRpcLib.Action.IRpcAction<ClientAnimatorTriggerContainer> NetServerRequestAnimTrigger = null;
        public static MiniRpcLib.Action.IRpcAction<ClientAnimatorTriggerContainer> NetClientRequestAnimTrigger = null;
        public static MiniRpcLib.Action.IRpcAction<AnimatorPlayAnimationContainer> NetClientRequestAnimatorPlayAnimation = null;
        public static MiniRpcLib.Action.IRpcAction<AnimatorPlayAnimationContainer> NetServerRequestAnimatorPlayAnimation = null;
        public static MiniRpcLib.Action.IRpcAction<GameObjectSpawnContainer> NetServerRequestGameObjectSpawn = null;
        public static MiniRpcLib.Action.IRpcAction<GameObjectSpawnContainer> NetClientRequestGameObjectSpawn = null;

        public static MiniRpcLib.Action.IRpcAction<BodyChangeMainContainer> NetServerBodyChangeMain = null;
        public static MiniRpcLib.Action.IRpcAction<BodyChangeMainContainer> NetClientBodyChangeMain = null;

        public static MiniRpcLib.Action.IRpcAction<BodyChangeKaiokenContainer> NetServerBodyChangeKaioken = null;
        public static MiniRpcLib.Action.IRpcAction<BodyChangeKaiokenContainer> NetClientBodyChangeKaioken = null;

        public static MiniRpcLib.Action.IRpcAction<TransformationAuraContainer> NetServerTransformationAura = null;
        public static MiniRpcLib.Action.IRpcAction<TransformationAuraContainer> NetClientTransformationAura = null;

        public static MiniRpcLib.Action.IRpcAction<SpiritBombDataContainer> NetServerSpiritBombData = null;
        public static MiniRpcLib.Action.IRpcAction<SpiritBombDataContainer> NetClientSpiritBombData = null;

        /// <summary>
        /// Every entry is null until RegisterSkills fills it. MainStatePerformInputs_Hack looks up
        /// the name at index 5.
        /// </summary>
        public static string[] CharacterFamilyNames = new string[NumOfSkillFamilies];

        #region Networking Functions
        /// <summary>
        /// Registers each container on one MiniRpc instance named by MODUID, with a server-side
        /// action and, for relayed containers, a client-side action. The null checks keep an
        /// existing static action when this runs again, so no container is registered twice.
        /// </summary>
        private void RegisterNetworking()
        {
            var Instance = MiniRpcLib.MiniRpc.CreateInstance(MODUID);


            if (NetRequestDoDamage == null)
            {
                // The damage and buff handlers run on the server only, so no client action exists
                // for these two.
                NetRequestDoDamage = Instance.RegisterAction<ServerDamageContainer>(MiniRpcLib.Target.Server, RPCHandleServerDamage);
            }
            if (NetRequestGiveBuff == null)
            {
                NetRequestGiveBuff = Instance.RegisterAction<ServerBuffContainer>(MiniRpcLib.Target.Server, RPCHandleServerBuff);
            }


            if (NetServerRequestAnimBool == null)
            {
                NetServerRequestAnimBool = Instance.RegisterAction<ClientAnimatorBoolContainer>(MiniRpcLib.Target.Server, RPCHandleServerAnimBool);
            }
            if (NetClientRequestAnimBool == null)
            {
                NetClientRequestAnimBool = Instance.RegisterAction<ClientAnimatorBoolContainer>(MiniRpcLib.Target.Client, RPCHandleClientAnimBool);
            }


            if (NetServerRequestAnimFloat == null)
            {
                NetServerRequestAnimFloat = Instance.RegisterAction<ClientAnimatorFloatContainer>(MiniRpcLib.Target.Server, RPCHandleServerAnimFloat);
            }
            if (NetClientRequestAnimFloat == null)
            {
                NetClientRequestAnimFloat = Instance.RegisterAction<ClientAnimatorFloatContainer>(MiniRpcLib.Target.Client, RPCHandleClientAnimFloat);
            }


            if (NetServerRequestAnimTrigger == null)
            {
                NetServerRequestAnimTrigger = Instance.RegisterAction<ClientAnimatorTriggerContainer>(MiniRpcLib.Target.Server, RPCHandleServerAnimTrigger);
            }
            if (NetClientRequestAnimTrigger == null)
            {
                NetClientRequestAnimTrigger = Instance.RegisterAction<ClientAnimatorTriggerContainer>(MiniRpcLib.Target.Client, RPCHandleClientAnimTrigger);
            }

            if (NetClientRequestAnimatorPlayAnimation == null)
            {
                NetClientRequestAnimatorPlayAnimation = Instance.RegisterAction<AnimatorPlayAnimationContainer>(MiniRpcLib.Target.Client, RPCHandleClientAnimatorPlayAnimation);
            }
            if (NetServerRequestAnimatorPlayAnimation == null)
            {
                NetServerRequestAnimatorPlayAnimation = Instance.RegisterAction<AnimatorPlayAnimationContainer>(MiniRpcLib.Target.Server, RPCHandleServerAnimatorPlayAnimation);
            }

            if (NetClientRequestGameObjectSpawn == null)
            {
                NetClientRequestGameObjectSpawn = Instance.RegisterAction<GameObjectSpawnContainer>(MiniRpcLib.Target.Client, RPCHandleClientGameObjectSpawn);
            }
            if (NetServerRequestGameObjectSpawn == null)
            {
                NetServerRequestGameObjectSpawn = Instance.RegisterAction<GameObjectSpawnContainer>(MiniRpcLib.Target.Server, RPCHandleServerGameObjectSpawn);
            }

            if (NetClientBodyChangeMain == null)
            {
                NetClientBodyChangeMain = Instance.RegisterAction<BodyChangeMainContainer>(MiniRpcLib.Target.Client, RPCHandleClientBodyChangeMain);
            }
            if (NetServerBodyChangeMain == null)
            {
                NetServerBodyChangeMain = Instance.RegisterAction<BodyChangeMainContainer>(MiniRpcLib.Target.Server, RPCHandleServerBodyChangeMain);
            }

            if (NetClientBodyChangeKaioken == null)
            {
                NetClientBodyChangeKaioken = Instance.RegisterAction<BodyChangeKaiokenContainer>(MiniRpcLib.Target.Client, RPCHandleClientBodyChangeKaioken);
            }
            if (NetServerBodyChangeKaioken == null)
            {
                NetServerBodyChangeKaioken = Instance.RegisterAction<BodyChangeKaiokenContainer>(MiniRpcLib.Target.Server, RPCHandleServerBodyChangeKaioken);
            }

            if (NetClientTransformationAura == null)
            {
                NetClientTransformationAura = Instance.RegisterAction<TransformationAuraContainer>(MiniRpcLib.Target.Client, RPCHandleClientTransformationAura);
            }
            if (NetServerTransformationAura == null)
            {
                NetServerTransformationAura = Instance.RegisterAction<TransformationAuraContainer>(MiniRpcLib.Target.Server, RPCHandleServerTransformationAura);
            }

            if (NetClientSpiritBombData == null)
            {
                NetClientSpiritBombData = Instance.RegisterAction<SpiritBombDataContainer>(MiniRpcLib.Target.Client, RPCHandleClientSpiritBombData);
            }
            if (NetServerSpiritBombData == null)
            {
                NetServerSpiritBombData = Instance.RegisterAction<SpiritBombDataContainer>(MiniRpcLib.Target.Server, RPCHandleServerSpiritBombData);
            }
        }
        #endregion
        /// <summary>
        /// RegisterModelSwap and RegisterCharacter():
        ///     The classes used to add in the main character aspects that are required for each character
        /// </summary>
        #region RegisterModelSwap(), RegisterCharacter()
        private void RegisterModelSwap(GameObject sephPrefab, GameObject sephDisplayPrefab)
        {
            //Gets all skinned mesh renderers
            var smrs = sephDisplayPrefab.GetComponentsInChildren<SkinnedMeshRenderer>();
            // Swaps the cloned stock display for the bundle model. Every skinned and plain mesh
            // renderer object in the display is switched off. The bundle asset is cloned,
            // unnetworked, under the name CharacterDisplayName and parented under the first
            // skinned renderer's parent at world position zero. Both the body and the display get
            // a CharacterModelSwap, and only the display's is flagged as the display model.
            var mrs = sephDisplayPrefab.GetComponentsInChildren<MeshRenderer>();

            GameObject charDisplayGO = null;

            if (Assets.MainAssetBundle != null)
            {
                var assetGO = Assets.MainAssetBundle.LoadAsset<GameObject>(CharacterMainPlugin.CharacterAssetPrefabName);
                if (assetGO != null)
                {
                    charDisplayGO = PrefabAPI.InstantiateClone(assetGO, CharacterDisplayName, false);
                }
                else
                {
                    DebugLog("assetGO IS NULL");
                }
            }
            else
            {
                DebugLog("Assets.MainAssetBundle IS NULL");
            }

            // Only the first skinned renderer decides the parent; if there are no skinned
            // renderers, the clone is never parented.
            var parentSet = false;
            foreach (var smr in smrs)
            {
                if (!parentSet)
                {
                    charDisplayGO.transform.parent = smr.transform.parent;
                    charDisplayGO.transform.position = Vector3.zero;
                    parentSet = true;
                }
                // original display, gets destroyed automatically
                smr.gameObject.SetActive(false);
            }
            foreach (var mr in mrs)
            {
                // original display, gets destroyed automatically
                mr.gameObject.SetActive(false);
            }

            // This body component is what the body-change and aura containers look up on each
            // receiver.
            sephPrefab.AddComponent<CharacterModelSwap>();
            var displayModel = sephDisplayPrefab.AddComponent<CharacterModelSwap>();
            displayModel.m_isDisplayModel = true;
        }
        //Register Character
        private void RegisterCharacter()
        {
            // The body is a networked clone of the stock commando body named CharacterPrefabName,
            // and the display is an unnetworked clone named CharacterDisplayName. The display swap
            // happens before the survivor is added, because the SurvivorDef takes the display
            // prefab.
            DebugLog("RegisterCharacter()");
            var sephBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/characterbodies/commandobody"), CharacterPrefabName, true);
            var CommandoPrefab = Resources.Load<GameObject>("prefabs/characterbodies/commandobody");
            var sephDisplayPrefab = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/characterdisplays/commandodisplay"), CharacterDisplayName, false);



            RegisterModelSwap(sephBody, sephDisplayPrefab);

            // These handlers are added to the body prefab, so every spawned body carries the
            // components that the hooks and containers look up on it.
            sephBody.AddComponent<NetworkHandler>();
            sephBody.AddComponent<BonusStatHandler>();
            sephBody.AddComponent<TransformationHandler>();
            sephBody.AddComponent<KiHandler>();
            sephBody.AddComponent<DashHandler>();
            sephBody.AddComponent<PopUpTextHandler>();
            sephBody.AddComponent<FlightHandler>();
            sephBody.AddComponent<SpiritbombHandler>();
            sephBody.AddComponent<ZenkaiHandler>();

            //Register Skill SPecifics


            RegisterSkills(sephBody);




            CharacterBody charBody = sephBody.GetComponentInChildren<CharacterBody>();
            // The delegate captures sephBody, so the same prefab object is added each time the
            // body catalog gathers extra entries.
            BodyCatalog.getAdditionalEntries += delegate (List<GameObject> list)
            {
                list.Add(sephBody);
            };


            // The BodyCatalog.Init hook below sets the same token again on the prefab the catalog
            // returns after it is built.
            charBody.baseNameToken = CharacterName;


            RegisterStats(charBody);



            // Makes CharacterMainState the body's main state, the exact type that
            // MainStatePerformInputs_Hack checks for.
            sephBody.GetComponent<EntityStateMachine>().mainStateType = new SerializableEntityStateType(typeof(CharacterMainState));


            //Set character select icon
            charBody.portraitIcon = Assets.CharacterIcon.texture;
            //register survivor
            SurvivorAPI.AddSurvivor(new SurvivorDef { name = "SEPHIROTH_BODY", bodyPrefab = sephBody, descriptionToken = "", displayPrefab = sephDisplayPrefab, primaryColor = CustomColors.Blue, unlockableName = CharacterName, survivorIndex = SurvivorIndex.Count });


            //Setup BodyPrefab baseNameToken
            On.RoR2.BodyCatalog.Init += orig =>
            {
                // The original Init runs first so the catalog exists; after that, the body found
                // by CharacterPrefabName gets its name token set.
                orig();
                BodyCatalog.GetBodyPrefab(BodyCatalog.FindBodyIndex(CharacterPrefabName)).GetComponent<CharacterBody>().baseNameToken = CharacterName;
            };
        }
        #endregion

        ///
        /// Select Callbacks
        ///

        private void OnClientReady_Hook(On.RoR2.UI.CharacterSelectController.orig_ClientSetReady orig, CharacterSelectController self)
        {
            // Plays from the plugin's own GameObject rather than from a character, and only when
            // the last selected survivor was this one.
            orig.Invoke(self);
            if (IsGokuSelected)
            {
                PlayVoiceSoundEvent(gameObject, Sounds.readyup_voice);
            }
        }

        private void OnSurvivorSelected_PlayWaveAnimation()
        {
            // Called 0.1 s after selection through Invoke by method name, so renaming this method
            // breaks that call even though the code still compiles. For each pad whose display
            // instance name contains CharacterDisplayName, it takes the instance's first child and
            // finds the model named CharacterDisplayName under it.
            if (CharacterMainPlugin.characterSelectController != null)
            {
                var displays = CharacterMainPlugin.characterSelectController.characterDisplayPads;
                for (int i = 0; i < displays.Length; i++)
                {
                    if (displays[i].displayInstance != null && displays[i].displayInstance.name.Contains(CharacterMainPlugin.CharacterDisplayName))
                    {
                        var display = displays[i].displayInstance.transform.GetChild(0).Find(CharacterMainPlugin.CharacterDisplayName).gameObject;
                        if (display.GetComponent<Animator>() != null)
                        {
                            // CrossFade takes a normalised duration, so 0.15 is that fraction of
                            // the state's length, on layer 0.
                            display.GetComponent<Animator>().CrossFade("OnSurvivorSelect_HeyWave", 0.15f, 0);
                        }
                    }
                }
            }
        }

        private void OnSurvivorSelected_Hook(On.RoR2.UI.CharacterSelectController.orig_SelectSurvivor orig, CharacterSelectController self, SurvivorIndex survivor)
        {
            // The original selection runs first. The controller is stored for the wave animation.
            // The survivor counts as this character when its SurvivorDef unlockableName equals
            // CharacterName, the value RegisterCharacter gave it.
            orig.Invoke(self, survivor);
            CharacterMainPlugin.characterSelectController = self;

            SurvivorDef ssRef = SurvivorCatalog.GetSurvivorDef(survivor);
            if (ssRef != null) {
                IsGokuSelected = ssRef.unlockableName == CharacterMainPlugin.CharacterName;
            }

            if (IsGokuSelected)//Selected Seph
            {
                //Play A Voice Line on Select
                PlayVoiceSoundEvent(gameObject, Sounds.goku_select);
                //Play Hey On Display Model
                Invoke("OnSurvivorSelected_PlayWaveAnimation", 0.1f);
            }

            //On Preview/Select Goku
            if (ENABLE_TRAINING_MENU)
            {
                if (IsGokuSelected)
                {
                    // An empty headerName means RebuildHeaders_Hook has not found an Overview
                    // header yet. The relabel is then skipped, but the UI flags below are still
                    // set.
                    if (!string.IsNullOrEmpty(m_gokuUIHeader.headerName))
                    {
                        var headerObject = m_gokuUIHeader.headerButton.gameObject;
                        var gokuHeaderButton = headerObject.GetComponent<HGButton>();
                        var gokuHeaderButtonText = headerObject.transform.Find("ButtonText").GetComponent<HGTextMeshProUGUI>();
                        // Changing the token relabels the header button; the other branch puts the
                        // Overview token back.
                        headerObject.GetComponent<LanguageTextMeshController>().token = m_gokuUIHeader_NAME;
                    }

                    CharacterMainPlugin.ShowTrainingUI = true;
                    CharacterMainPlugin.ShowSkinSelectionUI = true;
                }
                else
                {
                    if (!string.IsNullOrEmpty(m_gokuUIHeader.headerName))
                    {
                        var headerObject = m_gokuUIHeader.headerButton.gameObject;
                        headerObject.GetComponent<LanguageTextMeshController>().token = "Overview";
                    }

                    CharacterMainPlugin.ShowTrainingUI = false;
                    CharacterMainPlugin.ShowSkinSelectionUI = false;
                }
            }
        }

        #region Skill Registration
        void RegisterSkills(GameObject sephPrefab)
        {
            // Indices 0 to 3 name the four stock slot families. BonusSkillFamilyIndex and
            // UniqueSkillFamilyIndex fill slots 4 and 5.
            CharacterFamilyNames[0] = "GokuPrimarySkillFamily";
            CharacterFamilyNames[1] = "GokuSecondarySkillFamily";
            CharacterFamilyNames[2] = "GokuUtilitySkillFamily";
            CharacterFamilyNames[3] = "GokuSpecialSkillFamily";
            CharacterFamilyNames[BonusSkillFamilyIndex] = "GokuBonusSkillFamily";
            CharacterFamilyNames[UniqueSkillFamilyIndex] = "GokuUniqueSkillFamily";

            #region Passive
            //Register Passive
            SkillLocator skillLocator_SephPrefab = sephPrefab.GetComponentInChildren<SkillLocator>();


            // The passive description is built once, here, from the key bindings as they stand,
            // with coloured spans from ColorText.
            skillLocator_SephPrefab.passiveSkill.enabled = true;
            skillLocator_SephPrefab.passiveSkill.skillDescriptionToken = "Goku has no cooldowns; Instead, he has a " + ColorText("Ki", CharacterMainPlugin.KI_HEX_COLOUR) + " based resource system.\nPerform a " + ColorText("Main Transformation", CharacterMainPlugin.TRANSFORMATION_HEX_COLOUR) + " by tapping " + ColorText(Input_TransformKey.ToString(), CharacterMainPlugin.EXTRAINFO_HEX_COLOUR) + " (View Transformations Tab for more info).\nPerform a " + ColorText("Kaioken Transformation", CharacterMainPlugin.TRANSFORMATION_HEX_COLOUR) + " by holding " + ColorText(Input_TransformKey.ToString(), CharacterMainPlugin.EXTRAINFO_HEX_COLOUR) + ".\n" + ColorText("Power down", CharacterMainPlugin.TRANSFORMATION_HEX_COLOUR) + " by tapping " + ColorText(Input_PowerDownKey.ToString(), CharacterMainPlugin.EXTRAINFO_HEX_COLOUR) + ".\n" + ColorText("Fly", CharacterMainPlugin.TRANSFORMATION_HEX_COLOUR) + " by holding " + ColorText("Jump", CharacterMainPlugin.EXTRAINFO_HEX_COLOUR) + ".";
            skillLocator_SephPrefab.passiveSkill.skillNameToken = "Saiyan Blood";
            skillLocator_SephPrefab.passiveSkill.icon = Assets.TransformationSkillIcon;
            #endregion

            #region Primary
            //Register Primary
            //Create a new Skill Family for the primary
            SkillFamily PrimarySkillFamily_SephPrefab = CreateSkillFamily(1, skillLocator_SephPrefab.primary, CharacterFamilyNames[0]);

            //Register and add a skilldef to the skill family
            Register_TripleKickSkill(PrimarySkillFamily_SephPrefab, 0);

            #endregion

            #region Secondary
            //Register Secondary

            SkillFamily SecondarySkillFamily_SephPrefab = CreateSkillFamily(2, skillLocator_SephPrefab.secondary, CharacterFamilyNames[1]);

            // The variant count given to CreateSkillFamily must match the Register calls. The
            // secondary family holds 2, filled at indices 0 and 1, and index 0 is the default.
            Register_KiblastSkill(SecondarySkillFamily_SephPrefab, 0);
            Register_MeteorCrashSkill(SecondarySkillFamily_SephPrefab, 1);
            #endregion

            #region Utility
            //Register Utility

            SkillFamily UtilitySkillFamily_SephPrefab = CreateSkillFamily(2, skillLocator_SephPrefab.utility, CharacterFamilyNames[2]);

            // Instant Transmission is variant 0 and therefore the default; Ki Charge is variant 1.
            Register_InstantTransmissionSkill(UtilitySkillFamily_SephPrefab, 0);
            Register_KiChargeSkill(UtilitySkillFamily_SephPrefab, 1);

            #endregion

            #region Special
            //Register Special
            SkillFamily SpecialSkillFamily_SephPrefab = CreateSkillFamily(2, skillLocator_SephPrefab.special, CharacterFamilyNames[3]);

            // Kamehameha is the default special and Spirit Bomb is variant 1.
            Register_KamehamehaSkill(SpecialSkillFamily_SephPrefab, 0);
            Register_SpiritbombSkill(SpecialSkillFamily_SephPrefab, 1);

            #endregion

            #region Other Skills
            //Bonus skill family, not part of the loadout
            SkillFamily BonusSkillFamily_SephPrefab = CreateSkillFamily(1, null, CharacterFamilyNames[BonusSkillFamilyIndex]);
            // The bonus family gets no stock slot (null is passed), so a GenericSkill is added by
            // hand below and its private _skillFamily field is set through reflection.
            Register_SpiritbombExplodeSkill(BonusSkillFamily_SephPrefab, 0);

            //Add the Spirit Bomb Explode GenericSkill to the BodyPrefab
            GenericSkill gsSpiritbombExplode = sephPrefab.AddComponent<GenericSkill>();
            Reflection.SetFieldValue(gsSpiritbombExplode, "_skillFamily", BonusSkillFamily_SephPrefab);
            gsSpiritbombExplode.skillName = "Spirit Bomb Explode";
            #endregion

            #region Unique

            // The unique family and its slot exist only if ENABLE_UNIQUE_SKILLS is true at
            // registration. The family is sized 8 and filled at indices 0 to 7, so a ninth skill
            // needs a larger size here.
            if (CharacterMainPlugin.ENABLE_UNIQUE_SKILLS)
            {
                /// Unique Skill
                SkillFamily TempSkillFamily_SephPrefab = CreateSkillFamily(8, null, CharacterFamilyNames[UniqueSkillFamilyIndex]);

                GenericSkill tempSkillSlot = sephPrefab.AddComponent<GenericSkill>();
                Reflection.SetFieldValue(tempSkillSlot, "_skillFamily", TempSkillFamily_SephPrefab);
                tempSkillSlot.skillName = "UniqueSkillName";

                Register_AngryKamehamehaSkill(TempSkillFamily_SephPrefab, 0);
                Register_KiBlastBarrageSkill(TempSkillFamily_SephPrefab, 1);
                Register_DragonFistSkill(TempSkillFamily_SephPrefab, 2);
                Register_GodBindSkill(TempSkillFamily_SephPrefab, 3);
                Register_GodFistKamehamehaSkill(TempSkillFamily_SephPrefab, 4);
                Register_GodlyDisplaySkill(TempSkillFamily_SephPrefab, 5);
                Register_KamehamehaX10Skill(TempSkillFamily_SephPrefab, 6);
                Register_BlackKamehamehaSkill(TempSkillFamily_SephPrefab, 7);
            }
            #endregion
        }

        /// <summary>
        /// Creates a family with numSkills empty variant entries, default variant 0, that
        /// AddSkillToSkillFamily fills later, and registers it with LoadoutAPI. When a GenericSkill
        /// is given, its private _skillFamily field is pointed at the new family through
        /// reflection; with null the family is left unattached.
        /// </summary>
        SkillFamily CreateSkillFamily(int numSkills, GenericSkill skillFamilyGS, string familyName)
        {
            var skillFamilyCreated = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamilyCreated.defaultVariantIndex = 0;
            skillFamilyCreated.name = familyName;
            skillFamilyCreated.variants = new SkillFamily.Variant[numSkills];

            LoadoutAPI.AddSkillFamily(skillFamilyCreated);

            if (skillFamilyGS != null)
            {
                R2API.Utils.Reflection.SetFieldValue<SkillFamily>(skillFamilyGS, "_skillFamily", skillFamilyCreated);
            }

            DebugLog("CreateSkillFamily(); Created new family : " + skillFamilyCreated.name);
            return skillFamilyCreated;
        }

        /// <summary>
        /// Builds a CharacterModSkillDef that starts skillType on the Body state machine. The
        /// activation cost is the Ki amount in BaseKiCostToExecute, and the percentage cost is
        /// fixed at 0. Both the state type and the def are registered with LoadoutAPI.
        /// </summary>
        CharacterModSkillDef CreateNewModdedSkillDef(Type skillType, string skillName, string skillDesc, Sprite skillSprite, bool mustKeyPress, float BaseKiCostToExecute)
        {
            //Important! : CharacterModSkillDef is a custom SkillDef handmade to allow Ki Cost to Activate!

            var skillDef_skillStateClone = ScriptableObject.CreateInstance<CharacterModSkillDef>();
            skillDef_skillStateClone.activationState = new SerializableEntityStateType(skillType);
            //This code below is used to fix an internal bug
            System.Reflection.FieldInfo fi = typeof(SerializableEntityStateType)?.GetField("_typeName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (fi != null)
                fi.SetValue(skillDef_skillStateClone.activationState, skillType?.AssemblyQualifiedName);


            //Actual values
            skillDef_skillStateClone.baseRechargeInterval = 1f;
            // With baseMaxStock 1, requiredStock 1 and stockToConsume 0, activation never spends
            // stock, so stock stays at 1 after every use.
            skillDef_skillStateClone.baseMaxStock = 1;
            skillDef_skillStateClone.rechargeStock = 1;
            skillDef_skillStateClone.skillName = skillName;
            skillDef_skillStateClone.skillNameToken = skillName;
            skillDef_skillStateClone.skillDescriptionToken = skillDesc;
            skillDef_skillStateClone.activationStateMachineName = "Body";
            skillDef_skillStateClone.isBullets = false;
            skillDef_skillStateClone.beginSkillCooldownOnSkillEnd = true;
            skillDef_skillStateClone.interruptPriority = InterruptPriority.Any;
            skillDef_skillStateClone.isCombatSkill = true;
            skillDef_skillStateClone.noSprint = false;
            skillDef_skillStateClone.canceledFromSprinting = false;
            // MainStatePerformInput_HandleSkill reads this flag to decide whether a held key fires
            // the skill again.
            skillDef_skillStateClone.mustKeyPress = mustKeyPress;
            skillDef_skillStateClone.requiredStock = 1;
            skillDef_skillStateClone.stockToConsume = 0;
            skillDef_skillStateClone.icon = skillSprite;
            skillDef_skillStateClone.BaseKiCostToExecute = BaseKiCostToExecute;
            skillDef_skillStateClone.PercentKiCostToExecute = 0.0f;

            LoadoutAPI.AddSkill(skillType);
            LoadoutAPI.AddSkillDef(skillDef_skillStateClone);


            return skillDef_skillStateClone;
        }

        /// <summary>
        /// Writes the variant at the given index of the array CreateSkillFamily sized. An index at
        /// or past numSkills throws, and writing the same index twice replaces the earlier skill.
        /// </summary>
        void AddSkillToSkillFamily(SkillFamily skillFamily, int skillVariantIdx, CharacterModSkillDef newSkillDef)
        {
            var newVariant = new SkillFamily.Variant
            {
                skillDef = newSkillDef,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node("ViewablesCatalogNode", false, null)
            };
            skillFamily.variants[skillVariantIdx] = newVariant;
        }
        /// <summary>
        /// Ki cost 0 and no key-press rule, so holding the primary key repeats the skill.
        /// </summary>
        void Register_TripleKickSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(TripleKickSkill), "Triple Kick", TripleKickSkill.GetSkillDescription(),
                Assets.MeleeSkillIcon,
                false,
                0f);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Each Kiblast costs 5 Ki, and holding the key repeats it.
        /// </summary>
        void Register_KiblastSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(KiblastSkill), KiblastSkill.m_skillName, KiblastSkill.GetSkillDescription(),
                Assets.EnergySkillIcon,
                false,
                5f);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// MeteorCrashSkill's start cost is used as the activation Ki cost.
        /// </summary>
        void Register_MeteorCrashSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(MeteorCrashSkill), MeteorCrashSkill.m_skillName, MeteorCrashSkill.GetSkillDescription(),
                Assets.MeleeSkillIcon,
                false,
                MeteorCrashSkill.m_startKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Costs no Ki and repeats while held.
        /// </summary>
        void Register_KiChargeSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(KichargeSkill), "Ki Charge", KichargeSkill.GetSkillDescription(),
                Assets.UtilitySkillIcon,
                false,
                0f);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Press-only, so holding the key fires it once.
        /// </summary>
        void Register_InstantTransmissionSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(InstantTransmissionSkill), "Instant Transmission", InstantTransmissionSkill.GetSkillDescription(),
                Assets.UtilitySkillIcon,
                true,
                InstantTransmissionSkill.BaseKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Press-only, with the cost taken from KamehamehaSkill.BaseKiCost.
        /// </summary>
        void Register_KamehamehaSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(KamehamehaSkill), "Kamehameha", KamehamehaSkill.GetSkillDescription(),
                Assets.KamehamehaSkillIcon,
                true,
                KamehamehaSkill.BaseKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Press-only, with the cost taken from SpiritbombSkill.BaseKiCost.
        /// </summary>
        void Register_SpiritbombSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(SpiritbombSkill), "Spirit Bomb", SpiritbombSkill.GetSkillDescription(),
                Assets.SpiritBombIcon,
                true,
                SpiritbombSkill.BaseKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Goes into the bonus family, which is reached only through the GenericSkill added by hand
        /// in RegisterSkills.
        /// </summary>
        void Register_SpiritbombExplodeSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(SpiritbombExplodeSkill), "Spirit Bomb Explode", SpiritbombExplodeSkill.GetSkillDescription(),
                Assets.SpiritbombExplodeIcon,
                true,
                SpiritbombExplodeSkill.BaseKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Unique variant 0, and so the default for the unique family.
        /// </summary>
        void Register_AngryKamehamehaSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(AngryKamehamehaSkill), "Angry Kamehameha", AngryKamehamehaSkill.GetSkillDescription(),
                Assets.AngryKamehamehaSkillIcon,
                true,
                AngryKamehamehaSkill.BaseKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// The only unique skill registered without mustKeyPress, so it repeats while the unique
        /// key is held.
        /// </summary>
        void Register_KiBlastBarrageSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(KiBlastBarrageSkill), "Ki Blast Barrage", KiBlastBarrageSkill.GetSkillDescription(),
                Assets.KiBlastBarrageIcon,
                false,
                KiBlastBarrageSkill.BaseKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Unique variant 2, press-only.
        /// </summary>
        void Register_DragonFistSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(DragonFistSkill), "Dragon Fist", DragonFistSkill.GetSkillDescription(),
                Assets.DragonFistIcon,
                true,
                DragonFistSkill.BaseKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Unique variant 3, press-only.
        /// </summary>
        void Register_GodBindSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(GodBindSkill), "God Bind", GodBindSkill.GetSkillDescription(),
                Assets.GodBindSkillIcon,
                true,
                GodBindSkill.BaseKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Unique variant 4; its name comes from GodFistKamehamehaSkill.SkillName rather than a
        /// literal.
        /// </summary>
        void Register_GodFistKamehamehaSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(GodFistKamehamehaSkill), GodFistKamehamehaSkill.SkillName, GodFistKamehamehaSkill.GetSkillDescription(),
                Assets.GodFistKamehamehaSkillIcon,
                true,
                GodFistKamehamehaSkill.BaseKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Unique variant 5, press-only.
        /// </summary>
        void Register_GodlyDisplaySkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(GodlyDisplaySkill), "Godly Display", GodlyDisplaySkill.GetSkillDescription(),
                Assets.GodlyDisplayIcon,
                true,
                GodlyDisplaySkill.BaseKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Unique variant 6, press-only.
        /// </summary>
        void Register_KamehamehaX10Skill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(KamehamehaX10Skill), "Kamehameha x10", KamehamehaX10Skill.GetSkillDescription(),
                Assets.KamehamehaX10SkillIcon,
                true,
                KamehamehaX10Skill.BaseKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }
        /// <summary>
        /// Unique variant 7, the last index the size-8 family allows.
        /// </summary>
        void Register_BlackKamehamehaSkill(SkillFamily skillFamily, int skillVariantIdx)
        {
            var skillDef = CreateNewModdedSkillDef(typeof(BlackKamehamehaSkill), "Black Kamehameha", BlackKamehamehaSkill.GetSkillDescription(),
                Assets.BlackKamehamehaSkillIcon,
                true,
                BlackKamehamehaSkill.BaseKiCost);
            AddSkillToSkillFamily(skillFamily, skillVariantIdx, skillDef);
        }

        #endregion

        #region RegisterCharacter() + RegisterStats()

        //This sets the base values, which will be modified later.
        // Register the character stats
        private void RegisterStats(CharacterBody sephBody)
        {
            // Used when jumping
            sephBody.baseJumpPower = 20f;
            // Two jumps; the second is the air jump for which ProcessJump_Hook plays the Jump
            // animation.
            sephBody.baseJumpCount = 2;
            // The base health at level 0
            sephBody.baseMaxHealth = 200f;
            // How much the health is raised per level
            sephBody.levelMaxHealth = 26f;
            // The base regen value (Period of HoT is 1 second (60 ticks))
            sephBody.baseRegen = 4f;
            // How much the reen is raised per level
            sephBody.levelRegen = 0.7f;
            // The base armor
            sephBody.baseArmor = 20f;
        }
        #endregion

        /// <summary>
        /// "300" gives 300% Damage wrapped in the damage colour; the number is used as given, not
        /// formatted.
        /// </summary>
        public static string CreateDamageDescription(string numValue)
        {
            return ColorText(numValue + "% Damage", CharacterMainPlugin.DAMAGE_HEX_COLOUR);
        }

        /// <summary>
        /// "5" gives Costs followed by 5 Ki wrapped in the Ki colour.
        /// </summary>
        public static string CreateKiCostDescription(string numValue)
        {
            return "Costs " + ColorText(numValue + " Ki", CharacterMainPlugin.KI_HEX_COLOUR);
        }

        /// <summary>
        /// ("Fly", "#FF5400") gives &lt;color=#FF5400&gt;Fly&lt;/color&gt;; the hex string is
        /// inserted as given.
        /// </summary>
        public static string ColorText(string text, string hexcode)
        {
            return "<color=" + hexcode + ">" + text + "</color>";
        }

        /// <summary>
        /// The default of -1 keeps the object. Any other value destroys it that many seconds after
        /// spawning, so 0 destroys it once the current frame's update finishes.
        /// </summary>
        public static GameObject SpawnFX(GameObject fx, Vector3 pos, Quaternion rotation, float duration = -1f)
        {
            var gameObject = UnityEngine.Object.Instantiate<GameObject>(fx, pos, rotation);
            if (duration != -1)
            {
                UnityEngine.Object.Destroy(gameObject, duration);
            }
            return gameObject;
        }
        /// <summary>
        /// Same as SpawnFX without a lifetime.
        /// </summary>
        public static GameObject SpawnGO(GameObject fx, Vector3 pos, Quaternion rotation)
        {
            return UnityEngine.Object.Instantiate<GameObject>(fx, pos, rotation);
        }

        //Wwise Sound code
        public static uint PlayVoiceSoundEvent(GameObject source, uint soundID, int odds = 100)
        {
            // Voice lines go through this check so the config switch can mute them. A muted call
            // returns 0, the same value as a roll that did not play.
            if (Config_GokuVoiceEnabled.Value == true)
            {
                return PlaySoundEvent(source, soundID, odds);
            }
            return 0;
        }

        public static uint PlaySoundEvent(GameObject source, uint soundID, int odds = 100)
        {
            // odds is a percentage. 100 always plays. Otherwise Random.Range(0, 100) returns 0 to
            // 99, so odds 30 plays on rolls 0 to 29, a 30% chance, and odds 0 never plays.
            if (odds == 100 || UnityEngine.Random.Range(0, 100) < odds)
            {
                return PlaySoundEventInternal(source, soundID);
            }

            return 0;
        }
        private static uint PlaySoundEventInternal(GameObject source, uint soundID)
        {
            // Returns the Wwise playing ID, which StopSoundEvent takes to stop that sound.
            return AkSoundEngine.PostEvent(soundID, source);
        }

        public static void StopSoundEvent(ref uint soundEventID)
        {
            // An ID of 0 means nothing is playing. The ref is reset to 0 afterwards, so stopping
            // the same variable again does nothing.
            if (soundEventID != 0)
                AkSoundEngine.StopPlayingID(soundEventID);

            soundEventID = 0;
        }

        /// Called once per frame
        public void Update()
        {
            // Debug keys, active only while DEBUG_MODE is on: F2 submits a console connect
            // command, F3 toggles DEBUG_DISPLAY and F7 toggles the hierarchy viewer.
            if (DEBUG_MODE)
            {
                if (UnityEngine.Input.GetKeyDown(KeyCode.F2))
                {
                    RoR2.Console.instance.SubmitCmd(null, "connect localhost:7777", false);
                }

                if (UnityEngine.Input.GetKeyDown(KeyCode.F3))
                {
                    DEBUG_DISPLAY = !DEBUG_DISPLAY;
                }

                if (UnityEngine.Input.GetKeyDown(KeyCode.F7))
                {
                    RuntimeHierarchyViewer.ToggleView();
                }
            }
        }

        /// <summary>
        /// HELPERS FOR PROJECTILES :
        /// </summary>

        public static void InitProjectileImpactData(ref GameObject newProjectileGO, bool singleTarget, float colliderRadius)
        {
            //Init Impact Explosion Data
            ProjectileImpactExplosion projExplosion = newProjectileGO.GetComponent<ProjectileImpactExplosion>();

            //Destroy ProjectileImpactExplosion if singleTarget
            if (singleTarget) { GameObject.DestroyImmediate(projExplosion); }

            // DestroyImmediate is needed instead of Destroy, because Destroy waits until the end
            // of the frame. CreateNewProjectile runs right after and picks the impact component
            // with GetComponent, so with Destroy the old explosion would still be found and
            // receive the effect.
            if (singleTarget)
            {
                // The single-target impact removes the projectile when its target is not alive and
                // when it hits the world, and plays no hit sounds.
                var sTarget = newProjectileGO.AddComponent<ProjectileSingleTargetImpact>();
                sTarget.destroyWhenNotAlive = true;
                sTarget.destroyOnWorld = true;
                sTarget.hitSoundString = "";
                sTarget.enemyHitSoundString = "";
            }
            else
            {
                // The blast radius is twice the collider radius, so a radius of 3 gives a blast of
                // 6. This component is set not to destroy the projectile on enemies or on the
                // world, and it fires no child projectiles.
                projExplosion.blastRadius = colliderRadius * 2;
                projExplosion.blastDamageCoefficient = 1f;
                projExplosion.childrenDamageCoefficient = 1f;
                projExplosion.fireChildren = false;
                projExplosion.childrenProjectilePrefab = null;
                projExplosion.maxAngleOffset = Vector3.zero;
                projExplosion.minAngleOffset = Vector3.zero;
                projExplosion.destroyOnEnemy = false;
                projExplosion.destroyOnWorld = false;
            }

            //Init Sphere Collider
            newProjectileGO.GetComponent<SphereCollider>().radius = colliderRadius;
        }

        /// <summary>
        /// Finishes a projectile clone and queues its impact effect. The ghost and impact prefabs
        /// are unnetworked clones named after the projectile, and the proximity beam controller
        /// inherited from the stock prefab is disabled. The projectile goes into the projectile
        /// catalog through its extra-entries event, and its EffectDef waits in
        /// UnregisteredProjectiles for RegisterProjectiles. A name already in either list returns
        /// at once with nothing changed.
        /// </summary>
        public static void CreateNewProjectile(string projectileName, DamageType damageType, GameObject newProjectileGO, GameObject ghostProjectile, GameObject projectileImpact)
        {
            if (IsProjectileAlreadyCreated(projectileName)) { DebugLog("Projectile Already Created, Returning..."); return; }

            newProjectileGO.GetComponent<ProjectileProximityBeamController>().enabled = false;

            //Set new Prefab Colliders, GhostPrefab, DontDestroyOnLoad, EffectComponent
            ProjectileController projController = newProjectileGO.GetComponent<ProjectileController>();
            ProjectileDamage projDamage = newProjectileGO.GetComponent<ProjectileDamage>();

            AkEvent akEv = newProjectileGO.GetComponent<AkEvent>();

            //Create Ghost (Client)
            GameObject newProjectileGhostGO = PrefabAPI.InstantiateClone(ghostProjectile, projectileName + "_GhostClone", false);
            // These components let the clone serve as the controller's ghostPrefab.
            newProjectileGhostGO.AddComponent<VFXAttributes>();
            newProjectileGhostGO.AddComponent<ProjectileGhostController>();


            projController.ghostPrefab = newProjectileGhostGO;

            //Set Projectile Damage-Type
            projDamage.damageType = damageType;

            //Clears WWISE Events in newProjectileSemi
            akEv.triggerList.Clear();

            //Configure Projectilecontroller
            projController.procCoefficient = 1.0f;


            //Create ImpactEffect
            GameObject newProjectileImpactGO = PrefabAPI.InstantiateClone(projectileImpact, projectileName + "_ImpactClone", false);
            // The impact clone needs both components because the EffectDef below refers to them.
            EffectComponent effectComponent = newProjectileImpactGO.AddComponent<EffectComponent>();
            VFXAttributes vfxAttributes = newProjectileImpactGO.AddComponent<VFXAttributes>();

            //Set the ImpactPrefab to the equivalent current projectile type
            if (newProjectileGO.GetComponent<ProjectileImpactExplosion>() != null)
            {
                DebugLog("ProjectileImpactExplosion Impact Effect Set!");
                newProjectileGO.GetComponent<ProjectileImpactExplosion>().impactEffect = newProjectileImpactGO;
            }
            else if (newProjectileGO.GetComponent<ProjectileSingleTargetImpact>() != null)
            {
                DebugLog("ProjectileSingleTargetImpact Impact Effect Set!");
                newProjectileGO.GetComponent<ProjectileSingleTargetImpact>().impactEffect = newProjectileImpactGO;
            }

            //Create Effect Def
            EffectDef ED_newProjectileImpactGO = new EffectDef
            {
                prefab = newProjectileImpactGO,
                prefabEffectComponent = effectComponent,
                prefabVfxAttributes = vfxAttributes,
                prefabName = newProjectileImpactGO.name,
                spawnSoundEventName = ""
            };

            // The struct is a local declared without new, so both fields must be assigned before
            // it is used.
            ProjectileRegistration PR_newProjectileGO;
            PR_newProjectileGO.ProjectileName = projectileName;
            PR_newProjectileGO.ProjectileImpactEffectDef = ED_newProjectileImpactGO;

            // The delegate captures this exact clone, so the catalog receives the same object each
            // time it gathers extra entries.
            ProjectileCatalog.getAdditionalEntries += delegate (List<GameObject> list)
            {
                list.Add(newProjectileGO);
            };
            UnregisteredProjectiles.Add(PR_newProjectileGO);

            DebugLog("CreateNewProjectile; " + projectileName + " has been created!");
        }
        /// <summary>
        /// For each pending projectile, copies every entry already in the effect catalog, appends
        /// its impact EffectDef and replaces the catalog with the new array. With N effects and two
        /// pending, the first pass sets N+1 entries and the second reads those and sets N+2. The
        /// list is then moved to RegisteredProjectiles and cleared, so later calls add nothing.
        /// </summary>
        public static void RegisterProjectiles()
        {
            if (UnregisteredProjectiles.Count > 0)
            {
                foreach (var unregisteredProjectile in UnregisteredProjectiles)
                {
                    List<EffectDef> effectDefs = new List<EffectDef>();

                    for (int i = 0; i < EffectCatalog.effectCount; i++)
                    {
                        effectDefs.Add(EffectCatalog.GetEffectDef((EffectIndex)i));
                    }
                    effectDefs.Add(unregisteredProjectile.ProjectileImpactEffectDef);

                    EffectCatalog.SetEntries(effectDefs.ToArray());

                    DebugLog("Registered Projectile: " + unregisteredProjectile.ProjectileName);
                }

                RegisteredProjectiles.AddRange(UnregisteredProjectiles);

                UnregisteredProjectiles.Clear();
            }
        }

        /// <summary>
        /// INPUT HELPER METHODS
        /// </summary>
        private static T CopyComponent<T>(T original, GameObject destination) where T : UnityEngine.Component
        {
            // Adds a component of the original's runtime type to destination and copies its public
            // instance fields one by one. Properties and non-public fields keep the new
            // component's defaults, and reference-typed fields end up pointing at the same objects
            // as the original's.
            System.Type type = original.GetType();
            UnityEngine.Component copy = destination.AddComponent(type);
            System.Reflection.FieldInfo[] fields = type.GetFields();
            foreach (System.Reflection.FieldInfo field in fields)
            {
                field.SetValue(copy, field.GetValue(original));
            }
            return copy as T;
        }

        //These two are used to adjust values using up/down/right/left arrow keys
        public static void Debug_ChangeValueUpDown(ref float val, float scale = 1f)
        {
            // Changes val by scale per second while an arrow is held: holding Up for 0.5 s with
            // scale 2 adds 1, and holding Up and Down together cancels out.
            if (Input.GetKey(KeyCode.UpArrow))
            {
                val = val + Time.deltaTime * scale;
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                val = val - Time.deltaTime * scale;
            }
        }
        public static void Debug_ChangeValueRightLeft(ref float val, float scale = 1f)
        {
            // Same rule for Right and Left; it runs every frame it is called, so the change grows
            // with how long the key is held.
            if (Input.GetKey(KeyCode.RightArrow))
            {
                val = val + Time.deltaTime * scale;
            }
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                val = val - Time.deltaTime * scale;
            }
        }
    }
}
