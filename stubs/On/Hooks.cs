// Stand-in for MonoMod HookGen's On.* hook events (MMHOOK_Assembly-CSharp): each hooked method of the
// stand-in game runs through Call_X, which chains the hooks added to the event around the method's own body
// (the hook added last runs first), as HookGen's detours do.
using System;
using System.Linq;
using System.Linq.Expressions;

namespace On
{
    internal static class HookChain
    {
        // Wraps the body in each hook in the order they were added: the returned delegate runs the last one first.
        private static readonly System.Collections.Generic.Dictionary<(Delegate, Delegate), Delegate> s_built = new System.Collections.Generic.Dictionary<(Delegate, Delegate), Delegate>();

        public static TOrig Build<TOrig>(Delegate hooks, TOrig body) where TOrig : Delegate
        {
            if (hooks == null)
            {
                return body;
            }
            // The key pairs the event's current combined delegate with the body. Adding or
            // removing a hook produces a different combined delegate, so the chain is built again
            // after any change. Calls made between changes reuse the compiled chain.
            if (s_built.TryGetValue((hooks, body), out Delegate built))
            {
                return (TOrig)built;
            }
            TOrig call = body;
            foreach (Delegate hook in hooks.GetInvocationList())
            {
                ParameterExpression[] args = typeof(TOrig).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
                Expression invoke = Expression.Invoke(Expression.Constant(hook), new Expression[] { Expression.Constant(call) }.Concat(args));
                call = Expression.Lambda<TOrig>(invoke, args).Compile();
            }
            s_built[(hooks, body)] = call;
            return call;
        }
    }
}

namespace On.RoR2
{
    public static class HealthComponent
    {
        public delegate void orig_TakeDamage(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public delegate void hook_TakeDamage(orig_TakeDamage orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public static event hook_TakeDamage TakeDamage;
        /// <summary>
        /// Here and in the other Call_X methods, a null event gives back the body itself from
        /// Build. With no hooks added, the call costs only that one delegate call, much as an
        /// undetoured method does with HookGen.
        /// </summary>
        internal static void Call_TakeDamage(orig_TakeDamage body, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo) => HookChain.Build(TakeDamage, body)(self, damageInfo);
        public delegate void orig_TakeDamageForce_DamageInfo_bool_bool(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo, bool alwaysApply, bool disableAirControlUntilCollision);
        public delegate void hook_TakeDamageForce_DamageInfo_bool_bool(orig_TakeDamageForce_DamageInfo_bool_bool orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo, bool alwaysApply, bool disableAirControlUntilCollision);
        public static event hook_TakeDamageForce_DamageInfo_bool_bool TakeDamageForce_DamageInfo_bool_bool;
        internal static void Call_TakeDamageForce_DamageInfo_bool_bool(orig_TakeDamageForce_DamageInfo_bool_bool body, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo, bool alwaysApply, bool disableAirControlUntilCollision) => HookChain.Build(TakeDamageForce_DamageInfo_bool_bool, body)(self, damageInfo, alwaysApply, disableAirControlUntilCollision);
        public delegate void orig_TakeDamageForce_Vector3_bool_bool(global::RoR2.HealthComponent self, global::UnityEngine.Vector3 force, bool alwaysApply, bool disableAirControlUntilCollision);
        public delegate void hook_TakeDamageForce_Vector3_bool_bool(orig_TakeDamageForce_Vector3_bool_bool orig, global::RoR2.HealthComponent self, global::UnityEngine.Vector3 force, bool alwaysApply, bool disableAirControlUntilCollision);
        public static event hook_TakeDamageForce_Vector3_bool_bool TakeDamageForce_Vector3_bool_bool;
        internal static void Call_TakeDamageForce_Vector3_bool_bool(orig_TakeDamageForce_Vector3_bool_bool body, global::RoR2.HealthComponent self, global::UnityEngine.Vector3 force, bool alwaysApply, bool disableAirControlUntilCollision) => HookChain.Build(TakeDamageForce_Vector3_bool_bool, body)(self, force, alwaysApply, disableAirControlUntilCollision);
    }
    public static class CharacterBody
    {
        public delegate void orig_RecalculateStats(global::RoR2.CharacterBody self);
        public delegate void hook_RecalculateStats(orig_RecalculateStats orig, global::RoR2.CharacterBody self);
        public static event hook_RecalculateStats RecalculateStats;
        internal static void Call_RecalculateStats(orig_RecalculateStats body, global::RoR2.CharacterBody self) => HookChain.Build(RecalculateStats, body)(self);
        public delegate void orig_OnSkillActivated(global::RoR2.CharacterBody self, global::RoR2.GenericSkill skill);
        public delegate void hook_OnSkillActivated(orig_OnSkillActivated orig, global::RoR2.CharacterBody self, global::RoR2.GenericSkill skill);
        public static event hook_OnSkillActivated OnSkillActivated;
        internal static void Call_OnSkillActivated(orig_OnSkillActivated body, global::RoR2.CharacterBody self, global::RoR2.GenericSkill skill) => HookChain.Build(OnSkillActivated, body)(self, skill);
    }
    public static class CharacterDeathBehavior
    {
        public delegate void orig_OnDeath(global::RoR2.CharacterDeathBehavior self);
        public delegate void hook_OnDeath(orig_OnDeath orig, global::RoR2.CharacterDeathBehavior self);
        public static event hook_OnDeath OnDeath;
        internal static void Call_OnDeath(orig_OnDeath body, global::RoR2.CharacterDeathBehavior self) => HookChain.Build(OnDeath, body)(self);
    }
    public static class BodyCatalog
    {
        public delegate void orig_Init();
        public delegate void hook_Init(orig_Init orig);
        public static event hook_Init Init;
        internal static void Call_Init(orig_Init body) => HookChain.Build(Init, body)();
    }
}
namespace On.RoR2.Networking
{
    public static class GameNetworkManager
    {
        public delegate void orig_OnClientConnect(global::RoR2.Networking.GameNetworkManager self, global::UnityEngine.Networking.NetworkConnection conn);
        public delegate void hook_OnClientConnect(orig_OnClientConnect orig, global::RoR2.Networking.GameNetworkManager self, global::UnityEngine.Networking.NetworkConnection conn);
        public static event hook_OnClientConnect OnClientConnect;
        internal static void Call_OnClientConnect(orig_OnClientConnect body, global::RoR2.Networking.GameNetworkManager self, global::UnityEngine.Networking.NetworkConnection conn) => HookChain.Build(OnClientConnect, body)(self, conn);
    }
}
namespace On.RoR2.UI
{
    public static class CharacterSelectController
    {
        public delegate void orig_Start(global::RoR2.UI.CharacterSelectController self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.UI.CharacterSelectController self);
        public static event hook_Start Start;
        internal static void Call_Start(orig_Start body, global::RoR2.UI.CharacterSelectController self) => HookChain.Build(Start, body)(self);
        public delegate void orig_SelectSurvivor(global::RoR2.UI.CharacterSelectController self, global::RoR2.SurvivorIndex survivor);
        public delegate void hook_SelectSurvivor(orig_SelectSurvivor orig, global::RoR2.UI.CharacterSelectController self, global::RoR2.SurvivorIndex survivor);
        public static event hook_SelectSurvivor SelectSurvivor;
        internal static void Call_SelectSurvivor(orig_SelectSurvivor body, global::RoR2.UI.CharacterSelectController self, global::RoR2.SurvivorIndex survivor) => HookChain.Build(SelectSurvivor, body)(self, survivor);
        public delegate void orig_ClientSetReady(global::RoR2.UI.CharacterSelectController self);
        public delegate void hook_ClientSetReady(orig_ClientSetReady orig, global::RoR2.UI.CharacterSelectController self);
        public static event hook_ClientSetReady ClientSetReady;
        internal static void Call_ClientSetReady(orig_ClientSetReady body, global::RoR2.UI.CharacterSelectController self) => HookChain.Build(ClientSetReady, body)(self);
        public delegate void orig_OnDisable(global::RoR2.UI.CharacterSelectController self);
        public delegate void hook_OnDisable(orig_OnDisable orig, global::RoR2.UI.CharacterSelectController self);
        public static event hook_OnDisable OnDisable;
        internal static void Call_OnDisable(orig_OnDisable body, global::RoR2.UI.CharacterSelectController self) => HookChain.Build(OnDisable, body)(self);
    }
    public static class HGHeaderNavigationController
    {
        public delegate void orig_RebuildHeaders(global::RoR2.UI.HGHeaderNavigationController self);
        public delegate void hook_RebuildHeaders(orig_RebuildHeaders orig, global::RoR2.UI.HGHeaderNavigationController self);
        public static event hook_RebuildHeaders RebuildHeaders;
        internal static void Call_RebuildHeaders(orig_RebuildHeaders body, global::RoR2.UI.HGHeaderNavigationController self) => HookChain.Build(RebuildHeaders, body)(self);
        public delegate void orig_LateUpdate(global::RoR2.UI.HGHeaderNavigationController self);
        public delegate void hook_LateUpdate(orig_LateUpdate orig, global::RoR2.UI.HGHeaderNavigationController self);
        public static event hook_LateUpdate LateUpdate;
        internal static void Call_LateUpdate(orig_LateUpdate body, global::RoR2.UI.HGHeaderNavigationController self) => HookChain.Build(LateUpdate, body)(self);
    }
    public static class LoadoutPanelController
    {
        public delegate void orig_Rebuild(global::RoR2.UI.LoadoutPanelController self);
        public delegate void hook_Rebuild(orig_Rebuild orig, global::RoR2.UI.LoadoutPanelController self);
        public static event hook_Rebuild Rebuild;
        internal static void Call_Rebuild(orig_Rebuild body, global::RoR2.UI.LoadoutPanelController self) => HookChain.Build(Rebuild, body)(self);
    }
    public static class PauseScreenController
    {
        public delegate void orig_OnEnable(global::RoR2.UI.PauseScreenController self);
        public delegate void hook_OnEnable(orig_OnEnable orig, global::RoR2.UI.PauseScreenController self);
        public static event hook_OnEnable OnEnable;
        internal static void Call_OnEnable(orig_OnEnable body, global::RoR2.UI.PauseScreenController self) => HookChain.Build(OnEnable, body)(self);
        public delegate void orig_OnDisable(global::RoR2.UI.PauseScreenController self);
        public delegate void hook_OnDisable(orig_OnDisable orig, global::RoR2.UI.PauseScreenController self);
        public static event hook_OnDisable OnDisable;
        internal static void Call_OnDisable(orig_OnDisable body, global::RoR2.UI.PauseScreenController self) => HookChain.Build(OnDisable, body)(self);
    }
}
namespace On.RoR2.UI.MainMenu
{
    public static class BaseMainMenuScreen
    {
        public delegate void orig_OnEnter(global::RoR2.UI.MainMenu.BaseMainMenuScreen self, global::RoR2.UI.MainMenu.MainMenuController mainMenuController);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::RoR2.UI.MainMenu.BaseMainMenuScreen self, global::RoR2.UI.MainMenu.MainMenuController mainMenuController);
        public static event hook_OnEnter OnEnter;
        internal static void Call_OnEnter(orig_OnEnter body, global::RoR2.UI.MainMenu.BaseMainMenuScreen self, global::RoR2.UI.MainMenu.MainMenuController mainMenuController) => HookChain.Build(OnEnter, body)(self, mainMenuController);
    }
}
namespace On.EntityStates
{
    public static class GenericCharacterMain
    {
        public delegate void orig_PerformInputs(global::EntityStates.GenericCharacterMain self);
        public delegate void hook_PerformInputs(orig_PerformInputs orig, global::EntityStates.GenericCharacterMain self);
        public static event hook_PerformInputs PerformInputs;
        internal static void Call_PerformInputs(orig_PerformInputs body, global::EntityStates.GenericCharacterMain self) => HookChain.Build(PerformInputs, body)(self);
        public delegate void orig_ProcessJump(global::EntityStates.GenericCharacterMain self);
        public delegate void hook_ProcessJump(orig_ProcessJump orig, global::EntityStates.GenericCharacterMain self);
        public static event hook_ProcessJump ProcessJump;
        internal static void Call_ProcessJump(orig_ProcessJump body, global::EntityStates.GenericCharacterMain self) => HookChain.Build(ProcessJump, body)(self);
    }
}
