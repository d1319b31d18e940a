/*
 * Declares the BepInEx plugin that starts the mod: the attributes tell BepInEx which plugins must
 * be present and which R2API submodules to load, and Awake creates the character registration
 * object when the plugin starts.
 */
using BepInEx;
using KinematicCharacterController;
using NS_KingModUtilities;
using R2API;
using R2API.Networking;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using UnityEngine.Networking;
using System.Security;
using System.Security.Permissions;

#region Additional Info
[module: UnverifiableCode]
[assembly: SecurityPermission(SecurityAction.RequestMinimum, SkipVerification = true)]
#endregion

namespace NS_Goku
{
    #region Plugin Info
    /// <summary>
    /// HardDependency means BepInEx loads this plugin only when both listed plugins are present,
    /// and loads them first.
    /// </summary>
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.Talnetix.KingModUtilities", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(MOD_UID, MOD_NAME, "2.9.5")]
    [R2APISubmoduleDependency(nameof(SurvivorAPI), nameof(LoadoutAPI), nameof(EntityAPI), nameof(EffectAPI), nameof(AssetPlus), nameof(PrefabAPI), nameof(CommandHelper))]
    public class GokuCharacterMainPlugin : BaseUnityPlugin
    {
        #region Plugin Variables
        public const string MOD_NAME = "GokuMod";
        public const string MOD_UID = "com.Talnetix.GokuMod";
        #endregion

        #region Other Variables
        private GokuCharacterRegistration m_gokuCharacterRegistration;
        #endregion
        #region Loading and Setup Functions
        /// <summary>
        /// BepInEx calls Awake when the plugin loads; all setup is handed to the
        /// GokuCharacterRegistration constructor.
        /// </summary>
        private void Awake()
        {
            m_gokuCharacterRegistration = new GokuCharacterRegistration();
        }
        #endregion
    }
    #endregion
}
