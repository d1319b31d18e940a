// Stand-in for R2API (the Risk of Rain 2 modding API): prefab clones, survivors, loadout skills, asset bundle resources,
// sound banks and reflection helpers on private members.
using System;
using System.Collections.Generic;
using System.Reflection;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace R2API
{
    public static class PrefabAPI
    {
        private static GameObject s_holder;

        // A prefab: cloned under a holder that is itself a prefab (so the clone gets no Awake/OnEnable), then flagged as a
        // prefab (not in the scene, no messages); copies made from it with Object.Instantiate are live.
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork = true)
        {
            if (s_holder == null)
            {
                s_holder = new GameObject("ModdedPrefabs");
                s_holder.isPrefab = true;
            }
            GameObject prefab = UnityEngine.Object.Instantiate(g, s_holder.transform);
            prefab.isPrefab = true;
            prefab.transform.SetParent(null);
            prefab.name = nameToSet;
            return prefab;
        }
    }

    public static class SurvivorAPI
    {
        internal static readonly List<SurvivorDef> SurvivorDefinitions = new List<SurvivorDef>();

        public static bool AddSurvivor(SurvivorDef survivor)
        {
            SurvivorDefinitions.Add(survivor);
            return true;
        }
    }

    public static class LoadoutAPI
    {
        private static readonly List<SkillDef> s_skillDefs = new List<SkillDef>();
        private static readonly List<SkillFamily> s_skillFamilies = new List<SkillFamily>();

        static LoadoutAPI()
        {
            SkillCatalog.getAdditionalSkillDefs += list => list.AddRange(s_skillDefs);
            SkillCatalog.getAdditionalSkillFamilies += list => list.AddRange(s_skillFamilies);
        }

        // The game finds entity states by type here, so there is nothing to register.
        public static bool AddSkill(Type t)
        {
            return true;
        }

        public static bool AddSkillDef(SkillDef s)
        {
            s_skillDefs.Add(s);
            return true;
        }

        public static bool AddSkillFamily(SkillFamily sf)
        {
            s_skillFamilies.Add(sf);
            return true;
        }
    }

    // Names the bundle for Resources.Load paths starting with the prefix ("@Sephiroth:..."); the mod loads its assets from the bundle itself.
    public class AssetBundleResourcesProvider
    {
        private readonly string m_modPrefix;
        private readonly AssetBundle m_bundle;

        public AssetBundleResourcesProvider(string modPrefix, AssetBundle bundle)
        {
            m_modPrefix = modPrefix;
            m_bundle = bundle;
        }
    }
}

namespace R2API.AssetPlus
{
    public static class SoundBanks
    {
        private static readonly List<byte[]> s_banks = new List<byte[]>();

        public static uint Add(byte[] bank)
        {
            s_banks.Add(bank);
            return (uint)s_banks.Count;
        }
    }
}

namespace R2API.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class R2APISubmoduleDependency : Attribute { public R2APISubmoduleDependency(params string[] submodules) { } }

    // Reflection on members of any visibility, declared on the object's type or one of its base types.
    public static class Reflection
    {
        private const BindingFlags AllFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, AllFlags);
                if (field != null)
                {
                    return field;
                }
            }
            throw new MissingFieldException(type.FullName, name);
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, AllFlags);
                if (property != null)
                {
                    return property;
                }
            }
            throw new MissingMemberException(type.FullName, name);
        }

        public static T GetFieldValue<T>(this object instance, string fieldName)
        {
            return (T)FindField(instance.GetType(), fieldName).GetValue(instance);
        }

        public static void SetFieldValue<T>(this object instance, string fieldName, T value)
        {
            FindField(instance.GetType(), fieldName).SetValue(instance, value);
        }

        public static void SetPropertyValue<T>(this object instance, string propName, T value)
        {
            FindProperty(instance.GetType(), propName).GetSetMethod(true).Invoke(instance, new object[] { value });
        }

        public static object InvokeMethod(this object instance, string methodName, params object[] methodParams)
        {
            for (Type t = instance.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(AllFlags))
                {
                    if (method.Name == methodName && method.GetParameters().Length == methodParams.Length)
                    {
                        return method.Invoke(instance, methodParams);
                    }
                }
            }
            throw new MissingMethodException(instance.GetType().FullName, methodName);
        }

        public static Type GetNestedTypeCached(Type type, string name)
        {
            return type.GetNestedType(name, BindingFlags.Public | BindingFlags.NonPublic);
        }
    }
}
