// Stand-in for Risk of Rain 2's own content that the rest of the game stand-in provides: the Mage's lightning-bomb
// projectile prefab, loadable from Resources as in the game.
using RoR2.Orbs;
using RoR2.Projectile;
using UnityEngine;

namespace RoR2
{
    public static class RestContent
    {
        // Host-facing: builds the prefab (with its ghost), registers it under its Resources path and returns it for the ProjectileCatalog.
        public static GameObject CreateMageLightningBombProjectile()
        {
            GameObject ghost = new GameObject("MageLightningBombGhost");
            ghost.isPrefab = true;
            ghost.AddComponent<ProjectileGhostController>();

            GameObject projectile = new GameObject("MageLightningBombProjectile");
            projectile.isPrefab = true;
            projectile.AddComponent<UnityEngine.Networking.NetworkIdentity>();
            projectile.AddComponent<ProjectileController>().ghostPrefab = ghost;
            projectile.AddComponent<ProjectileDamage>();
            ProjectileSimple simple = projectile.AddComponent<ProjectileSimple>();
            simple.velocity = 40f;
            simple.lifetime = 5f;
            ProjectileImpactExplosion explosion = projectile.AddComponent<ProjectileImpactExplosion>();
            explosion.blastRadius = 5f;
            explosion.blastDamageCoefficient = 1f;
            explosion.destroyOnEnemy = true;
            explosion.destroyOnWorld = true;
            explosion.lifetime = 3f;
            ProjectileProximityBeamController beam = projectile.AddComponent<ProjectileProximityBeamController>();
            beam.attackInterval = 0.15f;
            beam.attackRange = 10f;
            beam.damageCoefficient = 0.3f;
            beam.listClearInterval = 1f;
            beam.lightningType = LightningOrb.LightningType.MageLightning;
            projectile.AddComponent<SphereCollider>().radius = 0.5f;
            projectile.AddComponent<Rigidbody>();
            projectile.AddComponent<AkEvent>();
            Resources.Register("prefabs/projectiles/MageLightningBombProjectile", projectile);
            return projectile;
        }
    }
}
