// Stand-in for Risk of Rain 2's catalogs and effects (RoR2 assembly): bodies, survivors, skills, effects, viewables;
// the host builds them after the plug-ins load, with the game's own entries plus those the mods add.
using System.Collections.Generic;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public enum BodyIndex { None = -1 }
    public enum EffectIndex { Invalid = -1 }
    public enum SurvivorIndex { None = -1, Count }

    public static class BodyCatalog
    {
        private static GameObject[] s_bodyPrefabs = new GameObject[0];
        private static IEnumerable<GameObject> s_gamePrefabs = new GameObject[0];

        public static event System.Action<List<GameObject>> getAdditionalEntries;

        // Host-facing: builds the catalog from the game's bodies and those the mods add (runs through the On.RoR2.BodyCatalog.Init hook).
        public static void Init(IEnumerable<GameObject> gamePrefabs)
        {
            s_gamePrefabs = gamePrefabs;
            On.RoR2.BodyCatalog.Call_Init(static () => InitBody());
        }

        private static void InitBody()
        {
            List<GameObject> list = new List<GameObject>(s_gamePrefabs);
            getAdditionalEntries?.Invoke(list);
            s_bodyPrefabs = list.ToArray();
        }

        public static GameObject GetBodyPrefab(BodyIndex bodyIndex)
        {
            return bodyIndex >= 0 && (int)bodyIndex < s_bodyPrefabs.Length ? s_bodyPrefabs[(int)bodyIndex] : null;
        }

        public static CharacterBody GetBodyPrefabBodyComponent(BodyIndex bodyIndex)
        {
            GameObject prefab = GetBodyPrefab(bodyIndex);
            return prefab != null ? prefab.GetComponent<CharacterBody>() : null;
        }

        public static BodyIndex FindBodyIndex(string bodyName)
        {
            for (int i = 0; i < s_bodyPrefabs.Length; i++)
            {
                if (s_bodyPrefabs[i].name == bodyName)
                {
                    return (BodyIndex)i;
                }
            }
            return BodyIndex.None;
        }
    }

    public class SurvivorDef
    {
        public string name;
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
        public string descriptionToken;
        public Color primaryColor;
        public string unlockableName;
        public SurvivorIndex survivorIndex;
    }

    public static class SurvivorCatalog
    {
        private static SurvivorDef[] s_survivorDefs = new SurvivorDef[0];

        public static IEnumerable<SurvivorDef> allSurvivorDefs => s_survivorDefs;

        // Host-facing: the game's survivors first, then those added through R2API's SurvivorAPI; each gets its index.
        public static void Init(IEnumerable<SurvivorDef> gameSurvivors)
        {
            List<SurvivorDef> list = new List<SurvivorDef>(gameSurvivors);
            list.AddRange(R2API.SurvivorAPI.SurvivorDefinitions);
            for (int i = 0; i < list.Count; i++)
            {
                list[i].survivorIndex = (SurvivorIndex)i;
            }
            s_survivorDefs = list.ToArray();
        }

        public static SurvivorDef GetSurvivorDef(SurvivorIndex survivorIndex)
        {
            return survivorIndex >= 0 && (int)survivorIndex < s_survivorDefs.Length ? s_survivorDefs[(int)survivorIndex] : null;
        }
    }

    public static class SkillCatalog
    {
        private static SkillDef[] s_skillDefs = new SkillDef[0];
        private static SkillFamily[] s_skillFamilies = new SkillFamily[0];

        public static IEnumerable<SkillFamily> allSkillFamilies => s_skillFamilies;

        public static event System.Action<List<SkillDef>> getAdditionalSkillDefs;
        public static event System.Action<List<SkillFamily>> getAdditionalSkillFamilies;

        // Host-facing: gathers the skill defs and families the game and the mods add.
        public static void Init(IEnumerable<SkillDef> gameSkillDefs, IEnumerable<SkillFamily> gameSkillFamilies)
        {
            List<SkillDef> skillDefs = new List<SkillDef>(gameSkillDefs);
            getAdditionalSkillDefs?.Invoke(skillDefs);
            s_skillDefs = skillDefs.ToArray();
            List<SkillFamily> skillFamilies = new List<SkillFamily>(gameSkillFamilies);
            getAdditionalSkillFamilies?.Invoke(skillFamilies);
            s_skillFamilies = skillFamilies.ToArray();
        }

        public static int FindSkillIndexByName(string skillName)
        {
            return System.Array.FindIndex(s_skillDefs, skillDef => skillDef.skillName == skillName);
        }

        public static SkillDef GetSkillDef(int skillDefIndex)
        {
            return skillDefIndex >= 0 && skillDefIndex < s_skillDefs.Length ? s_skillDefs[skillDefIndex] : null;
        }
    }

    public static class ViewablesCatalog
    {
        public class Node
        {
            public Node(string name, bool isFolder, Node parent = null)
            {
                this.name = name;
                this.isFolder = isFolder;
                this.parent = parent;
            }

            public string name { get; }
            public bool isFolder { get; }
            public Node parent { get; }
        }
    }

    public class EffectDef
    {
        public GameObject prefab;
        public EffectComponent prefabEffectComponent;
        public VFXAttributes prefabVfxAttributes;
        public string prefabName;
        public string spawnSoundEventName;
        public EffectIndex index = EffectIndex.Invalid;
    }

    public class EffectComponent : MonoBehaviour
    {
        public EffectIndex effectIndex = EffectIndex.Invalid;
    }

    public class VFXAttributes : MonoBehaviour { }

    public class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation = Quaternion.identity;
    }

    public static class EffectCatalog
    {
        private static EffectDef[] s_entries = new EffectDef[0];

        public static int effectCount => s_entries.Length;

        public static void SetEntries(EffectDef[] newEntries)
        {
            s_entries = newEntries;
            for (int i = 0; i < s_entries.Length; i++)
            {
                s_entries[i].index = (EffectIndex)i;
                if (s_entries[i].prefabEffectComponent != null)
                {
                    s_entries[i].prefabEffectComponent.effectIndex = (EffectIndex)i;
                }
            }
        }

        public static EffectDef GetEffectDef(EffectIndex effectIndex)
        {
            return effectIndex >= 0 && (int)effectIndex < s_entries.Length ? s_entries[(int)effectIndex] : null;
        }

        public static EffectIndex FindEffectIndexFromPrefab(GameObject effectPrefab)
        {
            return (EffectIndex)System.Array.FindIndex(s_entries, effectDef => effectDef.prefab == effectPrefab);
        }
    }

    public static class EffectManager
    {
        // As in the game, only effects registered in the EffectCatalog can be spawned.
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            // This stub ignores transmit and only instantiates the effect locally; in the game, a
            // true transmit also sends the effect to the other players over the network.
            EffectDef effectDef = EffectCatalog.GetEffectDef(EffectCatalog.FindEffectIndexFromPrefab(effectPrefab));
            if (effectDef == null)
            {
                Debug.LogError("EffectManager.SpawnEffect: Unable to spawn effect " + (effectPrefab != null ? effectPrefab.name : "null") + ": it is not in the EffectCatalog.");
                return;
            }
            GameObject effect = Object.Instantiate(effectDef.prefab, effectData.origin, effectData.rotation);
            if (!string.IsNullOrEmpty(effectDef.spawnSoundEventName))
            {
                Util.PlaySound(effectDef.spawnSoundEventName, effect);
            }
        }

        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit)
        {
            SpawnEffect(effectPrefab, new EffectData { origin = position, rotation = rotation }, transmit);
        }

        public static void SimpleImpactEffect(GameObject effectPrefab, Vector3 hitPos, Vector3 normal, bool transmit)
        {
            SpawnEffect(effectPrefab, new EffectData { origin = hitPos, rotation = normal == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(normal) }, transmit);
        }
    }
}
