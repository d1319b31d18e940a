/*
 * Loads the character's packaged Unity asset bundle and sound bank from resources embedded in the
 * running assembly, then fills the static fields below with named sprites, effect and object
 * prefabs, and materials taken from that bundle. PopulateAssets must run before any other code
 * reads these fields, since each one stays null until it does. The bundle is opened only while
 * MainAssetBundle is still null, so later calls reuse it but still reload the sound bank and
 * reassign every field from the same bundle.
 */
using System.Reflection;
using R2API;
using R2API.AssetPlus;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{
    public static class Assets
    {
        /// <summary>
        /// Holds the opened bundle for the life of the process, and its null value is the only
        /// guard that keeps PopulateAssets from opening the embedded bundle a second time.
        /// </summary>
        public static AssetBundle MainAssetBundle = null;

        /// <summary>
        /// Built from MainAssetBundle and a fixed prefix string in the same step that opens the
        /// bundle, so it is null exactly when the bundle has not been loaded yet.
        /// </summary>
        public static AssetBundleResourcesProvider Provider = null;
        
        /// <summary>
        /// Effect prefabs loaded from the bundle by name; each one is the bundle's own asset rather
        /// than a scene instance, so users must instantiate copies and not edit the prefab itself.
        /// </summary>
        public static GameObject HitFX;
        public static GameObject KamehamehaFX;
        public static GameObject KamehamehaChargeFX;
        public static GameObject SpiritbombFX;
        public static GameObject SpiritbombChargeFX;
        public static GameObject KiChargeFX;
        public static GameObject InstantTransmissionFX;
        public static GameObject KiblastExplosion_FX;
        public static GameObject SpiritbombExplosionFX;
        public static GameObject PrimaryAttackFX;
        public static GameObject KiBlastFireFX;
        public static GameObject MeteorCrashFX;
        public static GameObject AngryKamehamehaFX;
        public static GameObject DragonFistFX;
        public static GameObject DragonFistImpactFX;
        public static GameObject GodBindStartFX;
        public static GameObject GodBindFireFX;
        public static GameObject GodFistKamehamehaFX;
        public static GameObject GodFistKamehamehaP2FX;
        public static GameObject GodFistKamehamehaChargeFX;
        public static GameObject GodlyDisplayRoarFX;
        public static GameObject KamehamehaX10FX;
        public static GameObject KamehamehaX10ChargeFX;
        public static GameObject BlackKamehamehaFX;
        public static GameObject BlackKamehamehaChargeFX;
        public static GameObject Aura_SSJ_FX;
        public static GameObject Aura_SSJ2_FX;
        public static GameObject Aura_SSJ3_FX;
        public static GameObject Aura_SSG_FX;
        public static GameObject Aura_SSB_FX;
        public static GameObject Aura_UI_FX;
        public static GameObject Aura_SSR_FX;
        public static GameObject AuraStart_SSJ_FX;
        public static GameObject AuraStart_SSG_FX;
        public static GameObject AuraStart_SSB_FX;
        public static GameObject AuraStart_UI_FX;
        public static GameObject AuraStart_SSR_FX;
        public static GameObject CutsceneAuraStart_UI_FX;
        public static GameObject CutsceneAuraStart_SSJ4_FX;
        public static GameObject AuraStart_SSJ4_FX;
        public static GameObject Aura_SSJ4_FX;
        public static GameObject Aura_KK_FX;
        public static GameObject Aura_KKX3_FX;
        public static GameObject Aura_KKX10_FX;
        public static GameObject Aura_KKX20_FX;
        public static GameObject AuraStart_KK_FX;
        public static GameObject FlightFX;
        public static GameObject Hover_FX;

        /// <summary>
        /// Object prefabs taken from the bundle like the effects above; each stays null if the
        /// bundle holds no asset of that name and type.
        /// </summary>
        public static GameObject SpiritbombGO;
        public static GameObject KiblastGO;
        public static GameObject KiBarUIGO;

        /// <summary>
        /// Skill and character icons, read by other code after PopulateAssets has run.
        /// </summary>
        public static Sprite CharacterIcon;
        public static Sprite MeleeSkillIcon;
        public static Sprite EnergySkillIcon;
        public static Sprite UtilitySkillIcon;
        public static Sprite BoostSkillIcon;
        public static Sprite TransformationSkillIcon;
        public static Sprite KamehamehaSkillIcon;
        public static Sprite SpiritBombIcon;
        public static Sprite SpiritbombExplodeIcon;
        public static Sprite AngryKamehamehaSkillIcon;
        public static Sprite KiBlastBarrageIcon;
        public static Sprite DragonFistIcon;
        public static Sprite GodBindSkillIcon;
        public static Sprite GodFistKamehamehaSkillIcon;
        public static Sprite GodlyDisplayIcon;
        public static Sprite KamehamehaX10SkillIcon;
        public static Sprite BlackKamehamehaSkillIcon;

        /// <summary>
        /// Sprites for the gauge and transformation display, loaded from the bundle under the same
        /// names as the fields.
        /// </summary>
        public static Sprite KiBar;
        public static Sprite KiBar_background;
        public static Sprite KiBar_MaxStrain;
        public static Sprite Ring;
        public static Sprite ZenkaiBoostIcon;
        public static Sprite Square_background;
        public static Sprite Square_background_filled;
        public static Sprite TransformationText_background;
        public static Sprite Transformation_Available;
        public static Sprite Transformation_MaxReached;

        /// <summary>
        /// Materials are returned as shared bundle assets, so changing a property on one of these
        /// affects every renderer that uses that same material.
        /// </summary>
        public static Material GokuSkin_Base;
        public static Material GokuSkin_SSJ;
        public static Material GokuSkin_SSG;
        public static Material GokuSkin_SSB;

        /// <summary>
        /// Colour materials, each loaded under the same name as its field.
        /// </summary>
        public static Material Base_Black;
        public static Material SSJ_Yellow;
        public static Material SSG_Red;
        public static Material SSB_Blue;
        public static Material UI_Silver;
        public static Material UI_White;
        public static Material SSR_Rose;

        /// <summary>
        /// Eye materials, loaded in the last group of PopulateAssets.
        /// </summary>
        public static Material Eye_Black;
        public static Material Eye_Cyan;
        public static Material Eye_Red;
        public static Material Eye_Silver;
        public static Material Eye_Rose;

        /// <summary>
        /// Opens the embedded bundle if needed, registers the sound bank bytes, then fills every
        /// field in a fixed sequence of LoadAsset calls; an asset name with no match of the
        /// requested type leaves that field null, with no error raised here.
        /// </summary>
        public static void PopulateAssets()
        {
            CharacterMainPlugin.DebugLog("Populating Assets!");

            // Skipping this block on a repeat call keeps the already opened bundle, because Unity
            // refuses to load a second copy of a bundle that is still open.
            if (MainAssetBundle == null)
            {
                // The resource name has to match the embedded file's logical name exactly; if it
                // does not match, no stream is found and the bundle cannot be opened.
                using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PlayableGoku.goku_assetbundle"))
                {
                    // The bundle is loaded while the stream is still open inside the using block,
                    // and every LoadAsset call below then reads from this bundle.
                    MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
                    // Pairs the bundle with a prefix string so lookups through the provider can be
                    // told apart from other sources; other code reads the result from Provider.
                    Provider = new AssetBundleResourcesProvider("@Sephiroth", MainAssetBundle);
                }
            }

            // Runs on every call, because only the bundle step is guarded by the null check.
            CharacterMainPlugin.DebugLog("Populating Sounds!");
            //used to load sound banks (don't worry about this unless you're using sounds)
            using (var bankStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PlayableGoku.goku_soundbank.bnk"))
            {
                // The array is sized from the stream's full length so that it can hold the whole
                // bank file in one buffer.
                var bankBytes = new byte[bankStream.Length];
                // A single Read call fills the buffer from offset zero up to the bank's full
                // length.
                bankStream.Read(bankBytes, 0, bankBytes.Length);
                // Passes the raw bank bytes to R2API's sound bank registry; nothing else in this
                // class keeps a reference to them.
                SoundBanks.Add(bankBytes);
            }

            // From here on every field is read out of MainAssetBundle, so if the bundle is still
            // null at this point these calls throw a NullReferenceException before any field is
            // set.
            CharacterIcon = MainAssetBundle.LoadAsset<Sprite>("GokuIcon");
            KamehamehaSkillIcon = MainAssetBundle.LoadAsset<Sprite>("KamehamehaSkillIcon");
            SpiritBombIcon = MainAssetBundle.LoadAsset<Sprite>("SpiritBombIcon");
            SpiritbombExplodeIcon = MainAssetBundle.LoadAsset<Sprite>("SpiritbombExplodeIcon");
            
            MeleeSkillIcon = MainAssetBundle.LoadAsset<Sprite>("MeleeSkillIcon");
            EnergySkillIcon= MainAssetBundle.LoadAsset<Sprite>("EnergySkillIcon");
            UtilitySkillIcon = MainAssetBundle.LoadAsset<Sprite>("UtilitySkillIcon");
            BoostSkillIcon = MainAssetBundle.LoadAsset<Sprite>("BoostSkillIcon");
            TransformationSkillIcon = MainAssetBundle.LoadAsset<Sprite>("TransformationSkillIcon");
            AngryKamehamehaSkillIcon = MainAssetBundle.LoadAsset<Sprite>("AngryKamehamehaSkillIcon");
            KiBlastBarrageIcon = MainAssetBundle.LoadAsset<Sprite>("KiBlastBarrageIcon");
            DragonFistIcon = MainAssetBundle.LoadAsset<Sprite>("DragonFistIcon");
            GodBindSkillIcon = MainAssetBundle.LoadAsset<Sprite>("GodBindSkillIcon");
            GodFistKamehamehaSkillIcon = MainAssetBundle.LoadAsset<Sprite>("GodFistKamehamehaSkillIcon");
            GodlyDisplayIcon = MainAssetBundle.LoadAsset<Sprite>("GodlyDisplayIcon");
            KamehamehaX10SkillIcon = MainAssetBundle.LoadAsset<Sprite>("KamehamehaX10SkillIcon");
            BlackKamehamehaSkillIcon = MainAssetBundle.LoadAsset<Sprite>("BlackKamehamehaSkillIcon");

            // These gauge sprites and the transformation sprites that follow are loaded by the
            // same name-to-field pattern as the icons.
            Ring = MainAssetBundle.LoadAsset<Sprite>("Ring");
            KiBar = MainAssetBundle.LoadAsset<Sprite>("KiBar");
            KiBar_background = MainAssetBundle.LoadAsset<Sprite>("KiBar_background");
            KiBar_MaxStrain = MainAssetBundle.LoadAsset<Sprite>("KiBar_MaxStrain");
            ZenkaiBoostIcon = MainAssetBundle.LoadAsset<Sprite>("ZenkaiBoostIcon");

            Square_background = MainAssetBundle.LoadAsset<Sprite>("Square_background");
            Square_background_filled = MainAssetBundle.LoadAsset<Sprite>("Square_background_filled");
            TransformationText_background= MainAssetBundle.LoadAsset<Sprite>("TransformationText_background");
            Transformation_Available = MainAssetBundle.LoadAsset<Sprite>("Transformation_Available");
            Transformation_MaxReached = MainAssetBundle.LoadAsset<Sprite>("Transformation_MaxReached");

            // Each call asks for a GameObject, so an asset stored in the bundle under this name
            // but as another type would come back as null.
            HitFX = MainAssetBundle.LoadAsset <GameObject>("HitFX");
            KamehamehaFX = MainAssetBundle.LoadAsset <GameObject>("KamehamehaFX");
            KamehamehaChargeFX = MainAssetBundle.LoadAsset <GameObject>("KamehamehaChargeFX");
            SpiritbombFX = MainAssetBundle.LoadAsset <GameObject>("SpiritbombFX");
            SpiritbombChargeFX = MainAssetBundle.LoadAsset <GameObject>("SpiritbombChargeFX");
            KiChargeFX = MainAssetBundle.LoadAsset <GameObject>("KiChargeFX");
            InstantTransmissionFX = MainAssetBundle.LoadAsset <GameObject>("InstantTransmissionFX");
            KiblastExplosion_FX = MainAssetBundle.LoadAsset <GameObject>("KiblastExplosion_FX");
            SpiritbombExplosionFX = MainAssetBundle.LoadAsset <GameObject>("SpiritbombExplosionFX");
            PrimaryAttackFX = MainAssetBundle.LoadAsset<GameObject>("PrimaryAttackFX");
            KiBlastFireFX = MainAssetBundle.LoadAsset<GameObject>("KiBlastFireFX");
            MeteorCrashFX = MainAssetBundle.LoadAsset<GameObject>("MeteorCrashFX");
            AngryKamehamehaFX = MainAssetBundle.LoadAsset<GameObject>("AngryKamehamehaFX");
            DragonFistFX = MainAssetBundle.LoadAsset<GameObject>("DragonFistFX");
            DragonFistImpactFX = MainAssetBundle.LoadAsset<GameObject>("DragonFistImpactFX");
            GodBindStartFX = MainAssetBundle.LoadAsset<GameObject>("GodBindStartFX");
            GodBindFireFX = MainAssetBundle.LoadAsset<GameObject>("GodBindFireFX");
            GodFistKamehamehaFX = MainAssetBundle.LoadAsset<GameObject>("GodFistKamehamehaFX");
            GodFistKamehamehaP2FX = MainAssetBundle.LoadAsset<GameObject>("GodFistKamehamehaP2FX");
            GodFistKamehamehaChargeFX = MainAssetBundle.LoadAsset < GameObject>("GodFistKamehamehaChargeFX");
            GodlyDisplayRoarFX = MainAssetBundle.LoadAsset<GameObject>("GodlyDisplayRoarFX");
            KamehamehaX10FX = MainAssetBundle.LoadAsset<GameObject>("KamehamehaX10FX");
            KamehamehaX10ChargeFX = MainAssetBundle.LoadAsset<GameObject>("KamehamehaX10ChargeFX");
            BlackKamehamehaFX = MainAssetBundle.LoadAsset<GameObject>("BlackKamehamehaFX");
            BlackKamehamehaChargeFX = MainAssetBundle.LoadAsset<GameObject>("BlackKamehamehaChargeFX");
            
            // Loaded between the skill effects and the aura effects, using the same GameObject
            // lookup.
            KiBarUIGO = MainAssetBundle.LoadAsset<GameObject>("KiBarUIGO");
            
            // Looping aura prefabs, one for each form name, each kept apart from its matching
            // start effect loaded below.
            Aura_SSJ_FX = MainAssetBundle.LoadAsset<GameObject>("Aura_SSJ_FX");
            Aura_SSJ2_FX = MainAssetBundle.LoadAsset<GameObject>("Aura_SSJ2_FX");
            Aura_SSJ3_FX = MainAssetBundle.LoadAsset<GameObject>("Aura_SSJ3_FX");
            Aura_SSG_FX = MainAssetBundle.LoadAsset<GameObject>("Aura_SSG_FX");
            Aura_SSB_FX = MainAssetBundle.LoadAsset<GameObject>("Aura_SSB_FX");
            Aura_UI_FX = MainAssetBundle.LoadAsset<GameObject>("Aura_UI_FX");
            Aura_SSR_FX = MainAssetBundle.LoadAsset<GameObject>("Aura_SSR_FX");
            
            // Start effects are held in their own fields, apart from the looping auras, so a
            // caller can spawn the start effect and the loop separately.
            AuraStart_SSJ_FX = MainAssetBundle.LoadAsset<GameObject>("AuraStart_SSJ_FX");
            AuraStart_SSG_FX = MainAssetBundle.LoadAsset<GameObject>("AuraStart_SSG_FX");
            AuraStart_SSB_FX = MainAssetBundle.LoadAsset<GameObject>("AuraStart_SSB_FX");
            AuraStart_UI_FX = MainAssetBundle.LoadAsset<GameObject>("AuraStart_UI_FX");
            AuraStart_SSR_FX = MainAssetBundle.LoadAsset<GameObject>("AuraStart_SSR_FX");

            //Super Saiyan 4
            CutsceneAuraStart_UI_FX = MainAssetBundle.LoadAsset<GameObject>("CutsceneAuraStart_UI_FX");
            // This cutscene start effect, the one above, and the start and loop effects that
            // follow form one group loaded together.
            CutsceneAuraStart_SSJ4_FX = MainAssetBundle.LoadAsset<GameObject>("CutsceneAuraStart_SSJ4_FX");
            AuraStart_SSJ4_FX = MainAssetBundle.LoadAsset<GameObject>("AuraStart_SSJ4_FX");
            Aura_SSJ4_FX = MainAssetBundle.LoadAsset<GameObject>("Aura_SSJ4_FX");

            //Here be Kaioken!
            Aura_KK_FX = MainAssetBundle.LoadAsset<GameObject>("Aura_KK_FX");
            // Each multiplier variant has its own prefab, while all of them share the single start
            // effect loaded two lines below.
            Aura_KKX3_FX = MainAssetBundle.LoadAsset<GameObject>("Aura_KKX3_FX");
            Aura_KKX10_FX = MainAssetBundle.LoadAsset<GameObject>("Aura_KKX10_FX");
            Aura_KKX20_FX = MainAssetBundle.LoadAsset<GameObject>("Aura_KKX20_FX");
            AuraStart_KK_FX = MainAssetBundle.LoadAsset<GameObject>("AuraStart_KK_FX");

            // Movement effect prefabs, loaded the same way as the attack effects.
            FlightFX = MainAssetBundle.LoadAsset <GameObject>("FlightFX");
            Hover_FX = MainAssetBundle.LoadAsset <GameObject>("Hover_FX");

            // These object prefabs are stored as GameObject fields, like the effects, and come
            // from the same bundle.
            SpiritbombGO = MainAssetBundle.LoadAsset<GameObject>("SpiritbombGO");
            KiblastGO = MainAssetBundle.LoadAsset<GameObject>("KiblastGO");
            
            // Skin materials, one for each form name, follow the same pattern and the same
            // null-on-missing rule as the colour and eye materials.
            GokuSkin_Base = MainAssetBundle.LoadAsset<Material>("GokuSkin_Base");
            GokuSkin_SSJ = MainAssetBundle.LoadAsset<Material>("GokuSkin_SSJ");
            GokuSkin_SSG = MainAssetBundle.LoadAsset<Material>("GokuSkin_SSG");
            GokuSkin_SSB = MainAssetBundle.LoadAsset<Material>("GokuSkin_SSB");

            // The colour materials are loaded as a group, separately from the skin materials
            // above.
            Base_Black = MainAssetBundle.LoadAsset<Material>("Base_Black");
            SSJ_Yellow = MainAssetBundle.LoadAsset<Material>("SSJ_Yellow");
            SSG_Red = MainAssetBundle.LoadAsset<Material>("SSG_Red");
            SSB_Blue = MainAssetBundle.LoadAsset<Material>("SSB_Blue");
            UI_Silver = MainAssetBundle.LoadAsset<Material>("UI_Silver");
            UI_White = MainAssetBundle.LoadAsset<Material>("UI_White");
            SSR_Rose = MainAssetBundle.LoadAsset<Material>("SSR_Rose");

            //Eye Colors
            Eye_Black = MainAssetBundle.LoadAsset<Material>("Eye_Black");
            // Eye materials are loaded last, so any field left unset by an exception earlier in
            // the method would stay null, along with these.
            Eye_Cyan = MainAssetBundle.LoadAsset<Material>("Eye_Cyan");
            Eye_Red = MainAssetBundle.LoadAsset<Material>("Eye_Red");
            Eye_Silver = MainAssetBundle.LoadAsset<Material>("Eye_Silver");
            Eye_Rose = MainAssetBundle.LoadAsset<Material>("Eye_Rose");


            // This message is logged only when every load above has finished without throwing.
            CharacterMainPlugin.DebugLog("Assets Population completed!");
        }
    }
}
