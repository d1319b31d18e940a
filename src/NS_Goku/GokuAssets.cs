/*
 * Loads the mod's art and sound at startup: an embedded asset bundle and a sound bank are read
 * first, then every named asset in that bundle is copied into a public static field that other
 * code can read. PopulateAssets is the entry point and fixes the order: the bundle is loaded into
 * LocalAssetBundle, and only after that does LoadAllAssetsFromAssetBundle pull each object, sprite
 * and material out of it by name. The static fields are the shared state and stay at their default
 * until PopulateAssets has run, so callers must not read them earlier.
 */
using BepInEx;
using KinematicCharacterController;
using NS_KingModUtilities;
using R2API;
using R2API.Networking;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using UnityEngine.Networking;


namespace NS_Goku
{
    public static partial class GokuAssets
    {

        /// <summary>
        /// Set by reference inside AssetLoader.LoadAssetBundle and then passed to every LoadAsset
        /// call, so it has to hold a loaded bundle before any of those calls run.
        /// </summary>
        public static AssetBundle LocalAssetBundle;

        /// <summary>
        /// Sprite fields, each filled by a LoadAsset call whose name string matches the field name
        /// exactly; renaming a field without changing that string would look up a different asset.
        /// </summary>
        public static Sprite beamGradient;
        public static Sprite specialEffect1;
        public static Sprite SpiritbombExplosionShockwaveTex;
        public static Sprite SpiritbombMat;
        public static Sprite black;
        /// <summary>
        /// These colour sprites are separate assets from the GKB_ materials of the same colours
        /// further down, and each set is loaded under its own name.
        /// </summary>
        public static Sprite Gold;
        public static Sprite Green;
        public static Sprite Grey;
        public static Sprite Grey2;
        public static Sprite Red;
        public static Sprite DripGoku;
        public static Sprite DripGokuShirt;
        public static Sprite Img_SSJ4_Red;
        public static Sprite Img_SSJ4_Yellow;
        /// <summary>
        /// Form sprites are loaded one by one like the rest, so adding a form image needs a new
        /// field here and a matching LoadAsset line.
        /// </summary>
        public static Sprite Form_Base;
        public static Sprite Form_MUI;
        public static Sprite Form_SSB;
        public static Sprite Form_SSG;
        public static Sprite Form_SSJ;
        public static Sprite Form_SSJ2;
        public static Sprite Form_SSJ3;
        public static Sprite Form_UI;
        public static Sprite GokuIcon;
        /// <summary>
        /// Kaioken sprites come in several variants (available, black, fill, white), each its own
        /// asset with its own name.
        /// </summary>
        public static Sprite Kaioken_Available;
        public static Sprite Kaioken_Black;
        public static Sprite Kaioken_Fill;
        public static Sprite Kaioken_White;
        /// <summary>
        /// Skill icon sprites, loaded in this same order near the end of the sprite block in
        /// LoadAllAssetsFromAssetBundle.
        /// </summary>
        public static Sprite AngryKamehamehaSkillIcon;
        public static Sprite BlackKamehamehaSkillIcon;
        public static Sprite DragonFistIcon;
        public static Sprite GodBindSkillIcon;
        public static Sprite GodFistKamehamehaSkillIcon;
        public static Sprite GodlyDisplayIcon;
        public static Sprite KamehamehaSkillIcon;
        public static Sprite KamehamehaX10SkillIcon;
        public static Sprite KiBlastBarrageIcon;
        public static Sprite SpiritbombExplodeIcon;
        public static Sprite SpiritbombSkillIcon;

        /// <summary>
        /// Material fields, filled by the final block of LoadAsset calls, with names that again
        /// match the field names.
        /// </summary>
        public static Material AngryKamehamehaParticle;
        public static Material KiChargeParticle;
        public static Material DragonFistMat;
        public static Material DragonFistTrailMat;
        public static Material SpiritbombExplosionShockwaveMat;
        /// <summary>
        /// SpiritbombTex is declared as a Material while SpiritbombMat above is a Sprite; the
        /// declared type, not the name, says what each field holds, so keep the types when changing
        /// either one.
        /// </summary>
        public static Material SpiritbombTex;
        public static Material GKN_Black;
        public static Material GKN_AO;
        public static Material GokuSkin_Base;
        public static Material GokuSkin_SSB;
        public static Material GokuSkin_SSG;
        public static Material GokuSkin_SSJ;
        public static Material GKB_Gold;
        public static Material GKB_Green;
        public static Material GKB_Grey;
        public static Material GKB_Grey2;
        public static Material GKB_Red;
        public static Material GKD_Jacket;
        public static Material GKD_Shirt;
        public static Material SSJ4_Red;
        public static Material SSJ4_Yellow;

        /// <summary>
        /// Public entry point for this class; it must run before anything reads these static
        /// fields, since they stay at their defaults until LoadAllAssetsFromAssetBundle fills them.
        /// </summary>
        public static void PopulateAssets()
        {
            MainPlugin.DebugLog("GokuAssets::PopulateAssets() Started!");
            // Loads the embedded bundle into LocalAssetBundle through the ref argument; this has
            // to come before the LoadAllAssetsFromAssetBundle call because every lookup there
            // reads that field.
            AssetLoader.LoadAssetBundle("PlayableGoku.goku_assetbundle", ref LocalAssetBundle);
            // The sound bank is loaded on its own from its own embedded resource name and is not
            // read from the asset bundle.
            AssetLoader.LoadSoundBank("PlayableGoku.goku_soundbank.bnk");

            // Runs only after the bundle load so that LocalAssetBundle is already set when each
            // asset is pulled out by name.
            LoadAllAssetsFromAssetBundle();

            MainPlugin.DebugLog("GokuAssets::PopulateAssets() Complete!");
        }

        /// <summary>
        /// Each call passes one static field by reference, the asset name to look up, and the
        /// bundle; the name strings equal the field names, so adding an asset means adding both a
        /// field and a line here.
        /// </summary>
        private static void LoadAllAssetsFromAssetBundle()
        {
            // Object and effect entries come first: these fields are filled before any of the
            // sprite and material fields below.
            AssetLoader.LoadAsset(ref goku_obj, "goku_obj", LocalAssetBundle);
            AssetLoader.LoadAsset(ref AngryKamehamehaFX, "AngryKamehamehaFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref BlackKamehamehaChargeFX, "BlackKamehamehaChargeFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref BlackKamehamehaFX, "BlackKamehamehaFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref DragonFistFX, "DragonFistFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref DragonFistImpactFX, "DragonFistImpactFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GodBindFireFX, "GodBindFireFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GodBindStartFX, "GodBindStartFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GodFistKamehamehaChargeFX, "GodFistKamehamehaChargeFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GodFistKamehamehaFX, "GodFistKamehamehaFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GodFistKamehamehaP2FX, "GodFistKamehamehaP2FX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GodlyDisplayRoarFX, "GodlyDisplayRoarFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref InstantTransmissionFX, "InstantTransmissionFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KamehamehaChargeFX, "KamehamehaChargeFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KamehamehaFX, "KamehamehaFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KamehamehaInternalFX, "KamehamehaInternalFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KamehamehaX10ChargeFX, "KamehamehaX10ChargeFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KamehamehaX10FX, "KamehamehaX10FX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KiblastExplosion_FX, "KiblastExplosion_FX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KiBlastFireFX, "KiBlastFireFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KiblastFX, "KiblastFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref MeteorCrashFX, "MeteorCrashFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SpiritbombChargeFX, "SpiritbombChargeFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SpiritbombExplosionFX, "SpiritbombExplosionFX", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SpiritbombFX, "SpiritbombFX", LocalAssetBundle);
            // The hair holder, the Kaioken UI object and the ki blast and spirit bomb objects are
            // loaded in the same way, straight after the effect entries.
            AssetLoader.LoadAsset(ref CustomHairHolder, "CustomHairHolder", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KaiokenUIGO, "KaiokenUIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KiblastGO, "KiblastGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SpiritbombGO, "SpiritbombGO", LocalAssetBundle);
            // From here on the Sprite fields are filled, in the same order in which they are
            // declared above.
            AssetLoader.LoadAsset(ref beamGradient, "beamGradient", LocalAssetBundle);
            AssetLoader.LoadAsset(ref specialEffect1, "specialEffect1", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SpiritbombExplosionShockwaveTex, "SpiritbombExplosionShockwaveTex", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SpiritbombMat, "SpiritbombMat", LocalAssetBundle);
            AssetLoader.LoadAsset(ref black, "black", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Gold, "Gold", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Green, "Green", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Grey, "Grey", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Grey2, "Grey2", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Red, "Red", LocalAssetBundle);
            AssetLoader.LoadAsset(ref DripGoku, "DripGoku", LocalAssetBundle);
            AssetLoader.LoadAsset(ref DripGokuShirt, "DripGokuShirt", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Img_SSJ4_Red, "Img_SSJ4_Red", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Img_SSJ4_Yellow, "Img_SSJ4_Yellow", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Form_Base, "Form_Base", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Form_MUI, "Form_MUI", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Form_SSB, "Form_SSB", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Form_SSG, "Form_SSG", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Form_SSJ, "Form_SSJ", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Form_SSJ2, "Form_SSJ2", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Form_SSJ3, "Form_SSJ3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Form_UI, "Form_UI", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GokuIcon, "GokuIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Kaioken_Available, "Kaioken_Available", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Kaioken_Black, "Kaioken_Black", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Kaioken_Fill, "Kaioken_Fill", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Kaioken_White, "Kaioken_White", LocalAssetBundle);
            AssetLoader.LoadAsset(ref AngryKamehamehaSkillIcon, "AngryKamehamehaSkillIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref BlackKamehamehaSkillIcon, "BlackKamehamehaSkillIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref DragonFistIcon, "DragonFistIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GodBindSkillIcon, "GodBindSkillIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GodFistKamehamehaSkillIcon, "GodFistKamehamehaSkillIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GodlyDisplayIcon, "GodlyDisplayIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KamehamehaSkillIcon, "KamehamehaSkillIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KamehamehaX10SkillIcon, "KamehamehaX10SkillIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KiBlastBarrageIcon, "KiBlastBarrageIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SpiritbombExplodeIcon, "SpiritbombExplodeIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SpiritbombSkillIcon, "SpiritbombSkillIcon", LocalAssetBundle);
            // From here on the Material fields are filled, also in declaration order, ending with
            // the SSJ4 pair.
            AssetLoader.LoadAsset(ref AngryKamehamehaParticle, "AngryKamehamehaParticle", LocalAssetBundle);
            AssetLoader.LoadAsset(ref KiChargeParticle, "KiChargeParticle", LocalAssetBundle);
            AssetLoader.LoadAsset(ref DragonFistMat, "DragonFistMat", LocalAssetBundle);
            AssetLoader.LoadAsset(ref DragonFistTrailMat, "DragonFistTrailMat", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SpiritbombExplosionShockwaveMat, "SpiritbombExplosionShockwaveMat", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SpiritbombTex, "SpiritbombTex", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GKN_Black, "GKN_Black", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GKN_AO, "GKN_AO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GokuSkin_Base, "GokuSkin_Base", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GokuSkin_SSB, "GokuSkin_SSB", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GokuSkin_SSG, "GokuSkin_SSG", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GokuSkin_SSJ, "GokuSkin_SSJ", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GKB_Gold, "GKB_Gold", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GKB_Green, "GKB_Green", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GKB_Grey, "GKB_Grey", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GKB_Grey2, "GKB_Grey2", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GKB_Red, "GKB_Red", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GKD_Jacket, "GKD_Jacket", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GKD_Shirt, "GKD_Shirt", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SSJ4_Red, "SSJ4_Red", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SSJ4_Yellow, "SSJ4_Yellow", LocalAssetBundle);
        }
    }
}
