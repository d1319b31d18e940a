// Stand-in for Risk of Rain 2's projectile system (RoR2.Projectile, RoR2.Orbs): projectiles fired by ProjectileManager
// move each FixedUpdate, hit enemy HurtBoxes found by Physics overlap (or the ground at y = 0), explode, beam and time out.
using System.Collections.Generic;
using RoR2.Orbs;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2.Orbs
{
    public class LightningOrb
    {
        public enum LightningType { Tesla, BFG, MageLightning }
    }
}

namespace RoR2.Projectile
{
    internal struct ProjectileImpactInfo
    {
        public Collider collider;
        public Vector3 estimatedPointOfImpact;
    }

    internal interface IProjectileImpactBehavior
    {
        void OnProjectileImpact(ProjectileImpactInfo impactInfo);
    }

    internal static class ProjectileHits
    {
        // The HealthComponents of enemies of the owner (another team, not the owner) with a HurtBox collider within radius of the point.
        public static List<HealthComponent> FindEnemies(Vector3 position, float radius, GameObject owner, List<Collider> colliders)
        {
            List<HealthComponent> found = new List<HealthComponent>();
            TeamComponent ownerTeam = owner != null ? owner.GetComponent<TeamComponent>() : null;
            foreach (Collider collider in Physics.OverlapSphere(position, radius))
            {
                HurtBox hurtBox = collider.GetComponent<HurtBox>();
                HealthComponent healthComponent = hurtBox != null ? hurtBox.healthComponent : null;
                if (healthComponent == null || found.Contains(healthComponent) || healthComponent.gameObject == owner)
                {
                    continue;
                }
                TeamComponent team = healthComponent.GetComponent<TeamComponent>();
                if (ownerTeam != null && team != null && ownerTeam.teamIndex == team.teamIndex)
                {
                    continue;
                }
                found.Add(healthComponent);
                colliders?.Add(collider);
            }
            return found;
        }

        public static void Hurt(HealthComponent victim, GameObject projectile, float damage, float procCoefficient, Vector3 position, Vector3 force)
        {
            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            ProjectileDamage projectileDamage = projectile.GetComponent<ProjectileDamage>();
            victim.TakeDamage(new DamageInfo
            {
                attacker = controller.owner,
                damage = damage,
                crit = projectileDamage.crit,
                force = force,
                position = position,
                procCoefficient = procCoefficient,
                damageType = projectileDamage.damageType,
                damageColorIndex = projectileDamage.damageColorIndex
            });
        }
    }

    public class ProjectileController : MonoBehaviour
    {
        public GameObject ghostPrefab;
        public ProjectileGhostController ghost;
        public GameObject owner;
        public float procCoefficient = 1f;
        private Vector3 m_lastPosition;

        private void Start()
        {
            m_lastPosition = transform.position;
            if (ghostPrefab != null)
            {
                GameObject ghostObject = Object.Instantiate(ghostPrefab, transform.position, transform.rotation);
                ghost = ghostObject.GetComponent<ProjectileGhostController>() ?? ghostObject.AddComponent<ProjectileGhostController>();
                ghost.authorityTransform = transform;
            }
        }

        // Sweeps the path travelled since the last step with the projectile's sphere collider; the first enemy HurtBox or the
        // ground is the impact, told to the impact behaviours (ProjectileSingleTargetImpact, ProjectileImpactExplosion).
        private void FixedUpdate()
        {
            SphereCollider sphere = GetComponent<SphereCollider>();
            Vector3 position = transform.position;
            if (sphere == null || !NetworkServer.active)
            {
                m_lastPosition = position;
                return;
            }
            float radius = Mathf.Max(sphere.radius, 0.05f);
            Vector3 start = m_lastPosition;
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(start, position) / radius));
            m_lastPosition = position;
            for (int i = 1; i <= steps; i++)
            {
                Vector3 point = Vector3.Lerp(start, position, (float)i / steps);
                List<Collider> colliders = new List<Collider>();
                if (ProjectileHits.FindEnemies(point, radius, owner, colliders).Count > 0 || point.y <= 0f)
                {
                    ProjectileImpactInfo impactInfo = new ProjectileImpactInfo { collider = colliders.Count > 0 ? colliders[0] : null, estimatedPointOfImpact = point };
                    foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
                    {
                        (behaviour as IProjectileImpactBehavior)?.OnProjectileImpact(impactInfo);
                    }
                    return;
                }
            }
        }

        private void OnDestroy()
        {
            if (ghost != null)
            {
                Object.Destroy(ghost.gameObject);
            }
        }
    }

    public class ProjectileGhostController : MonoBehaviour
    {
        public Transform authorityTransform;

        private void Update()
        {
            if (authorityTransform == null)
            {
                Object.Destroy(gameObject);
                return;
            }
            transform.position = authorityTransform.position;
            transform.rotation = authorityTransform.rotation;
        }
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public bool crit;
        public float force;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
    }

    public class ProjectileSimple : MonoBehaviour
    {
        public float velocity = 10f;
        public float lifetime = 5f;
        public bool updateAfterFiring;
        public bool enableVelocityOverLifetime;
        private float stopwatch;

        // The projectile's Rigidbody flies at the velocity given when fired (kept up while updateAfterFiring or
        // enableVelocityOverLifetime), so setting the Rigidbody's velocity stops or turns it.
        private void Start()
        {
            GetComponent<Rigidbody>().velocity = transform.forward * velocity;
        }

        private void FixedUpdate()
        {
            if (updateAfterFiring || enableVelocityOverLifetime)
            {
                GetComponent<Rigidbody>().velocity = transform.forward * velocity;
            }
            stopwatch += Time.fixedDeltaTime;
            if (stopwatch > lifetime)
            {
                Object.Destroy(gameObject);
            }
        }
    }

    public class ProjectileSingleTargetImpact : MonoBehaviour, IProjectileImpactBehavior
    {
        public bool destroyWhenNotAlive = true;
        public bool destroyOnWorld;
        public GameObject impactEffect;
        public string hitSoundString;
        public string enemyHitSoundString;
        private bool alive = true;

        void IProjectileImpactBehavior.OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            if (!alive)
            {
                return;
            }
            HurtBox hurtBox = impactInfo.collider != null ? impactInfo.collider.GetComponent<HurtBox>() : null;
            if (hurtBox != null)
            {
                ProjectileDamage projectileDamage = GetComponent<ProjectileDamage>();
                ProjectileHits.Hurt(hurtBox.healthComponent, gameObject, projectileDamage.damage, GetComponent<ProjectileController>().procCoefficient,
                    impactInfo.estimatedPointOfImpact, transform.forward * projectileDamage.force);
                Util.PlaySound(enemyHitSoundString, gameObject);
                alive = false;
            }
            else
            {
                Util.PlaySound(hitSoundString, gameObject);
                if (destroyOnWorld)
                {
                    alive = false;
                }
            }
            if (!alive)
            {
                if (impactEffect != null)
                {
                    EffectManager.SimpleImpactEffect(impactEffect, impactInfo.estimatedPointOfImpact, -transform.forward, true);
                }
                if (destroyWhenNotAlive)
                {
                    Object.Destroy(gameObject);
                }
            }
        }
    }

    public class ProjectileImpactExplosion : MonoBehaviour, IProjectileImpactBehavior
    {
        public float blastRadius = 1f;
        public float blastDamageCoefficient = 1f;
        public float blastProcCoefficient = 1f;
        /// <summary>
        /// This stub never reads fireChildren, childrenProjectilePrefab, childrenDamageCoefficient
        /// or the angle offsets; the game's explosion fires child projectiles when fireChildren is
        /// set.
        /// </summary>
        public bool fireChildren;
        public GameObject childrenProjectilePrefab;
        public float childrenDamageCoefficient;
        public Vector3 minAngleOffset;
        public Vector3 maxAngleOffset;
        public bool destroyOnEnemy = true;
        public bool destroyOnWorld;
        public bool timerAfterImpact;
        public GameObject impactEffect;
        public float lifetime = 3f;
        public float lifetimeAfterImpact;
        public float lifetimeRandomOffset;
        private bool alive = true;
        private bool hasImpact;
        private float stopwatch;
        private float stopwatchAfterImpact;

        void IProjectileImpactBehavior.OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            if (!alive)
            {
                return;
            }
            if (impactInfo.collider != null ? destroyOnEnemy : destroyOnWorld)
            {
                alive = false;
            }
            hasImpact = true;
        }

        private void FixedUpdate()
        {
            stopwatch += Time.fixedDeltaTime;
            if (!NetworkServer.active)
            {
                return;
            }
            if (hasImpact)
            {
                stopwatchAfterImpact += Time.fixedDeltaTime;
            }
            if (stopwatch >= lifetime + lifetimeRandomOffset || (timerAfterImpact && hasImpact && stopwatchAfterImpact > lifetimeAfterImpact))
            {
                alive = false;
            }
            if (!alive)
            {
                Detonate();
                Object.Destroy(gameObject);
            }
        }

        // Blast: every enemy with a HurtBox within blastRadius takes the projectile's damage times blastDamageCoefficient.
        private void Detonate()
        {
            Vector3 position = transform.position;
            if (impactEffect != null)
            {
                EffectManager.SpawnEffect(impactEffect, new EffectData { origin = position }, true);
            }
            ProjectileDamage projectileDamage = GetComponent<ProjectileDamage>();
            GameObject owner = GetComponent<ProjectileController>().owner;
            foreach (HealthComponent victim in ProjectileHits.FindEnemies(position, blastRadius, owner, null))
            {
                Vector3 away = (victim.transform.position - position).normalized;
                ProjectileHits.Hurt(victim, gameObject, projectileDamage.damage * blastDamageCoefficient, blastProcCoefficient, victim.transform.position, away * projectileDamage.force);
            }
            alive = false;
        }
    }

    public class ProjectileProximityBeamController : MonoBehaviour
    {
        public int attackFireCount = 1;
        public float attackInterval = 1f;
        public float listClearInterval = 3f;
        public float attackRange = 20f;
        public float procCoefficient = 0.1f;
        public float damageCoefficient = 1f;
        public LightningOrb.LightningType lightningType = LightningOrb.LightningType.BFG;
        private float m_attackTimer;
        private float m_listClearTimer;
        private readonly List<HealthComponent> m_previousTargets = new List<HealthComponent>();

        // Every attackInterval, up to attackFireCount enemies in attackRange not hit since the list was last cleared are struck
        // by a lightning beam (the orb's damage lands at once).
        private void FixedUpdate()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            m_listClearTimer -= Time.fixedDeltaTime;
            if (m_listClearTimer <= 0f)
            {
                m_previousTargets.Clear();
                m_listClearTimer = listClearInterval;
            }
            m_attackTimer -= Time.fixedDeltaTime;
            if (m_attackTimer > 0f)
            {
                return;
            }
            m_attackTimer += attackInterval;
            ProjectileDamage projectileDamage = GetComponent<ProjectileDamage>();
            GameObject owner = GetComponent<ProjectileController>().owner;
            int fired = 0;
            foreach (HealthComponent victim in ProjectileHits.FindEnemies(transform.position, attackRange, owner, null))
            {
                if (fired >= attackFireCount || m_previousTargets.Contains(victim))
                {
                    continue;
                }
                m_previousTargets.Add(victim);
                ProjectileHits.Hurt(victim, gameObject, projectileDamage.damage * damageCoefficient, procCoefficient, victim.transform.position, Vector3.zero);
                fired++;
            }
        }
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit,
            DamageColorIndex damageColorIndex = DamageColorIndex.Default, GameObject target = null, float speedOverride = -1f)
        {
            // This stub only instantiates the projectile locally and ignores target; the game
            // spawns it on the server with NetworkServer.Spawn and hands target to the
            // projectile's ProjectileTargetComponent.
            GameObject projectile = Object.Instantiate(prefab, position, rotation);
            projectile.GetComponent<ProjectileController>().owner = owner;
            ProjectileDamage projectileDamage = projectile.GetComponent<ProjectileDamage>();
            projectileDamage.damage = damage;
            projectileDamage.force = force;
            projectileDamage.crit = crit;
            projectileDamage.damageColorIndex = damageColorIndex;
            ProjectileSimple projectileSimple = projectile.GetComponent<ProjectileSimple>();
            if (projectileSimple != null && speedOverride >= 0f)
            {
                projectileSimple.velocity = speedOverride;
            }
        }
    }

    public static class ProjectileCatalog
    {
        private static GameObject[] s_prefabs = new GameObject[0];

        public static event System.Action<List<GameObject>> getAdditionalEntries;

        public static int projectilePrefabCount => s_prefabs.Length;

        // Host-facing: builds the catalog from the game's projectiles and those the mods add, sorted by name.
        public static void Init(IEnumerable<GameObject> gamePrefabs)
        {
            List<GameObject> list = new List<GameObject>(gamePrefabs);
            getAdditionalEntries?.Invoke(list);
            list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
            s_prefabs = list.ToArray();
        }

        public static int FindProjectileIndex(string projectileName)
        {
            for (int i = 0; i < s_prefabs.Length; i++)
            {
                if (s_prefabs[i].name == projectileName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static GameObject GetProjectilePrefab(int projectileIndex)
        {
            return projectileIndex >= 0 && projectileIndex < s_prefabs.Length ? s_prefabs[projectileIndex] : null;
        }
    }
}
