// Stand-in for Risk of Rain 2's game code (RoR2 assembly): the run, team levels and experience, hit events, spawning helpers and utilities.
using System;
using UnityEngine;
using UnityEngine.Networking;
namespace RoR2
{
    public class Run : NetworkBehaviour
    {
        public static Run instance { get; private set; }
        public static event Action<Run> onRunStartGlobal;
        public GameObject teleportEffectPrefab;

        private void Awake()
        {
            instance = this;
            if (!GetComponent<TeamManager>())
            {
                gameObject.AddComponent<TeamManager>();
            }
        }

        private void Start()
        {
            onRunStartGlobal?.Invoke(this);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public GameObject GetTeleportEffectPrefab(GameObject bodyObject)
        {
            return teleportEffectPrefab;
        }
    }

    public class TeamManager : MonoBehaviour
    {
        // Experience needed for a level grows geometrically: 20 for level 2, then x1.55 per level.
        private const double FirstLevelUp = 20.0, GrowthRate = 1.55;
        public static TeamManager instance { get; private set; }
        private readonly ulong[] m_experience = new ulong[(int)TeamIndex.Count];
        private readonly uint[] m_level = { 1, 1, 1 };

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private static ulong ExperienceForLevel(uint level)
        {
            double exp = FirstLevelUp * (Math.Pow(GrowthRate, level - 1.0) - 1.0) / (GrowthRate - 1.0);
            return exp >= ulong.MaxValue ? ulong.MaxValue : (ulong)Math.Max(exp, 0.0);
        }

        public uint GetTeamLevel(TeamIndex teamIndex)
        {
            return teamIndex >= 0 && teamIndex < TeamIndex.Count ? m_level[(int)teamIndex] : 1u;
        }

        public ulong GetTeamExperience(TeamIndex teamIndex)
        {
            return teamIndex >= 0 && teamIndex < TeamIndex.Count ? m_experience[(int)teamIndex] : 0ul;
        }

        public void SetTeamLevel(TeamIndex teamIndex, uint newLevel)
        {
            if (teamIndex >= 0 && teamIndex < TeamIndex.Count)
            {
                m_level[(int)teamIndex] = Math.Max(newLevel, 1u);
                m_experience[(int)teamIndex] = ExperienceForLevel(m_level[(int)teamIndex]);
            }
        }
    }

    // Items proc on hits here; the stand-in has no items, so a hit triggers nothing more.
    public class GlobalEventManager
    {
        public static readonly GlobalEventManager instance = new GlobalEventManager();

        public void OnHitEnemy(DamageInfo damageInfo, GameObject victim) { }
        public void OnHitAll(DamageInfo damageInfo, GameObject hitObject) { }
    }

    public static class Util
    {
        public static uint PlaySound(string soundString, GameObject gameObject)
        {
            return string.IsNullOrEmpty(soundString) ? 0u : AkSoundEngine.PostEvent(soundString, gameObject);
        }

        /// <summary>
        /// This stub ignores effectOriginMaster, so luck never changes the roll; the game uses that
        /// master's luck to roll again.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster = null)
        {
            return percentChance > 0f && UnityEngine.Random.Range(0f, 100f) < percentChance;
        }

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
        {
            return forward.sqrMagnitude > 0f ? Quaternion.LookRotation(forward) : Quaternion.identity;
        }
    }

    public static class TeleportHelper
    {
        /// <summary>
        /// This stub puts the transform itself at the target; the game adds the body's offset from
        /// its footPosition so that the feet land on the target.
        /// </summary>
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition)
        {
            body.transform.position = targetFootPosition;
            if (body.characterMotor)
            {
                body.characterMotor.velocity = Vector3.zero;
            }
        }
    }

    public static class NetworkExtensions
    {
        public static void Write(this NetworkWriter writer, DamageColorIndex damageColorIndex)
        {
            writer.Write((byte)damageColorIndex);
        }

        public static DamageColorIndex ReadDamageColorIndex(this NetworkReader reader)
        {
            return (DamageColorIndex)reader.ReadByte();
        }

        public static void Write(this NetworkWriter writer, DamageType damageType)
        {
            writer.Write((uint)damageType);
        }

        public static DamageType ReadDamageType(this NetworkReader reader)
        {
            return (DamageType)reader.ReadUInt32();
        }
    }

    public enum HullClassification { Human }

    public class SpawnCard : ScriptableObject
    {
        public GameObject prefab;
        public HullClassification hullSize;
        public Navigation.MapNodeGroup.GraphType nodeGraphType;
    }

    public class DirectorPlacementRule
    {
        public enum PlacementMode { Direct, NearestNode }

        public PlacementMode placementMode;
        public Vector3 position;
    }

    public class DirectorSpawnRequest
    {
        public SpawnCard spawnCard;
        public DirectorPlacementRule placementRule;
        public Xoroshiro128Plus rng;

        public DirectorSpawnRequest(SpawnCard spawnCard, DirectorPlacementRule placementRule, Xoroshiro128Plus rng)
        {
            this.spawnCard = spawnCard;
            this.placementRule = placementRule;
            this.rng = rng;
        }
    }

    public class DirectorCore
    {
        public static readonly DirectorCore instance = new DirectorCore();

        // The stand-in's only ground is the plane y = 0, so a node placement lands straight below the position.
        public GameObject TrySpawnObject(DirectorSpawnRequest request)
        {
            SpawnCard card = request.spawnCard;
            if (!card || !card.prefab)
            {
                return null;
            }
            Vector3 position = request.placementRule.position;
            if (request.placementRule.placementMode != DirectorPlacementRule.PlacementMode.Direct)
            {
                position.y = 0f;
            }
            return UnityEngine.Object.Instantiate(card.prefab, position, Quaternion.identity);
        }
    }
}
