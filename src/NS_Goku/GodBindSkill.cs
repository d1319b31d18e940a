/*
 * Runs a channeled beam attack as a character entity state, and does its work only on the
 * authoritative instance. After a one-second startup, Update fires a pulse each time its timer
 * runs out. A pulse damages and stuns enemies in an aim-aligned box, drains Ki, spawns the firing
 * effect and resets the timer. The chest and effects follow the aim while movement input is still
 * processed. Past 1.5 seconds the state returns to main once Ki is at or below zero or the unique
 * key is released, and OnExit destroys the effects and resets movement.
 */
using EntityStates;
using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NS_Goku
{
    public class GodBindSkill : CharacterModSkillState
    {
        public const string SkillName = "God Bind";

        public static float BaseKiCost = 100f;
        /// <summary>
        /// Taken off in full once per pulse rather than per frame; with about one pulse a second
        /// this matches the per-second rate in the description.
        /// </summary>
        public static float KiDrainRatePerSecond = 40f;
        /// <summary>
        /// Per-pulse damage multiplier applied to damageStat.
        /// </summary>
        public const float SkillDamageMult = 8f;
        /// <summary>
        /// Earliest exit: before this the key and Ki checks are skipped, so even a tap lasts 1.5
        /// seconds and gets the first pulse at about 1 second.
        /// </summary>
        public const float MinSkillTime = 1.5f;
        public const float SkillStartupTime = 1f;
        private const float m_attackTimerMax = 1f;

        public const float SkillCollisionRadius = 5f;

        /// <summary>
        /// The start effect and the latest pulse effect. m_currentFX is replaced on each pulse, so
        /// only the newest one is moved and destroyed here.
        /// </summary>
        private GameObject m_startFX;
        private GameObject m_currentFX;

        private string AnimationStateName = "GodBind_Skill_0";

        /// <summary>
        /// Starts at zero, so the first pulse fires on the first frame after startup.
        /// </summary>
        private float m_attackTimer;

        public static string GetSkillDescription()
        {
            return CharacterMainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) + "\nChannel the Saiyan God's power and deal " + CharacterMainPlugin.CreateDamageDescription(GetDisplayBaseDamage()) + " and stun per pulse!\n" + CharacterMainPlugin.ColorText("Extend the duration at the cost of ", CharacterMainPlugin.EXTRAINFO_HEX_COLOUR) + CharacterMainPlugin.ColorText(KiDrainRatePerSecond.ToString() + " Ki per second!", CharacterMainPlugin.KI_HEX_COLOUR);
        }

        public static string GetDisplayBaseDamage()
        {
            return (SkillDamageMult * baseDamageMult).ToString();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            if (base.isAuthority)
            {
                // Played on animation layer 1; OnExit returns the same layer to the upper-body
                // idle.
                base.PlayAnimationNetworked(AnimationStateName, 0.2f, 1);
                base.characterBody.isSprinting = false;

                // Spawned at the origin and moved to the aim point on the first Update.
                m_startFX = CharacterMainPlugin.SpawnFX(Assets.GodBindStartFX, Vector3.zero, UnityEngine.Quaternion.LookRotation(GetAimRayDirection()), 3f);

                CharacterMainPlugin.PlaySoundEvent(gameObject, Sounds.godbind_start, 100);

                m_allowHover = true;
            }
        }

        public override void Update()
        {
            base.Update();

            if (base.isAuthority)
            {
                m_characterModelSwap.SetChestTargetLookAt(transform.position + GetAimRayDirection() * 10f);

                // Half a unit up and 1.5 units along the aim, recomputed each frame so both
                // effects track the aim.
                Vector3 fxPos = transform.position + new Vector3(0, 0.5f, 0) + GetAimRayDirection() * 1.5f;

                if (m_startFX != null)
                {
                    m_startFX.transform.position = fxPos;
                }
                
                if (m_currentFX != null)
                {
                    m_currentFX.transform.position = fxPos;
                }

                if (base.fixedAge > SkillStartupTime)
                {
                    // The timer drops only on frames that don't fire, so pulses land about one
                    // second plus a frame apart: near 1.0, 2.0 and 3.0 seconds.
                    if (m_attackTimer <= 0)
                    {
                        // The box is centered one unit along the aim direction from the body.
                        Collider[] collectedHurtBoxes = CollectEnemies(SkillCollisionRadius, transform.position + GetAimRayDirection());

                        ColliderDamage(collectedHurtBoxes, SkillDamageMult, 1f);

                        var w = new Wave
                        {
                            amplitude = 0.2f,
                            frequency = 50f,
                            cycleOffset = 0f
                        };

                        ShakeEmitter.CreateSimpleShakeEmitter(transform.position, w, 0.25f, 100f, true);

                        // Removes the whole 40 at once on each pulse.
                        GetKiHandler().AddCurrentKi(-KiDrainRatePerSecond);

                        m_currentFX = CharacterMainPlugin.SpawnFX(Assets.GodBindFireFX, fxPos, UnityEngine.Quaternion.LookRotation(GetAimRayDirection()), 3f);
                       
                        CharacterMainPlugin.PlaySoundEvent(gameObject, Sounds.godbind_fire, 100);

                        m_attackTimer = m_attackTimerMax;
                    }
                    else
                    {
                        m_attackTimer -= Time.deltaTime;
                    }
                }

                base.StartAimMode(1f);

                // Movement keeps running while channeling, so the player can reposition during the
                // beam.
                base.ProcessMainStateMovement(true);

                if (base.fixedAge > MinSkillTime)
                {
                    // Either an empty Ki pool or a released key ends the channel, but only after
                    // the minimum time.
                    if (GetKiHandler().GetCurrentKi() <= 0 || !Input.GetKey(CharacterMainPlugin.Input_UniqueDownKey))
                    {
                        this.outer.SetNextStateToMain();
                    }
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            if (base.isAuthority)
            {
                base.PlayAnimationNetworked(IdleUpperAnimationStateName, 0.2f, 1);

                base.characterMotor.useGravity = true;

                if (m_startFX != null) Destroy(m_startFX);

                if (m_currentFX != null) Destroy(m_currentFX);

                base.ResetMainStateMovement();

                m_characterModelSwap.SetChestTargetLookAt(Vector3.zero);
            }
        }

        /// <summary>
        /// With size 5 the half extents are (5, 5, 18), a 10 by 10 by 36 box whose long side lies
        /// along the aim; centered one unit ahead, it reaches about 19 units forward and 17 behind.
        /// </summary>
        private Collider[] CollectEnemies(float size, Vector3 position)
        {
            return Physics.OverlapBox(position, new Vector3(size, size, size * 3.6f), Quaternion.LookRotation(GetAimRayDirection()), LayerIndex.entityPrecise.mask);
        }

        /// <summary>
        /// Returns true when this pulse damages at least one enemy.
        /// </summary>
        private bool ColliderDamage(Collider[] colliders, float damageMulti, float coeff)
        {
            bool result = false;
            // Local to each call, so an enemy is hit once per pulse but can be hit again on the
            // next one.
            List<HurtBoxGroup> hitGroups = new List<HurtBoxGroup>();
            IEnumerable<Collider> collidersWithHurtBox = colliders.Where((Collider x) => x.GetComponent<HurtBox>() != null);
            foreach (Collider collider in collidersWithHurtBox)
            {
                HurtBox hurtBox = collider.GetComponentInChildren<HurtBox>();
                // Skips its own health component, groups already hit in this pulse, and targets on
                // the same team.
                if (hurtBox == null || hurtBox.healthComponent == base.healthComponent || hitGroups.Where((HurtBoxGroup x) => x == hurtBox.hurtBoxGroup).Count() > 0 || hurtBox.teamIndex == teamComponent.teamIndex)
                {
                    continue;
                }
                hitGroups.Add(hurtBox.hurtBoxGroup);
                var normalDamageInfo = new DamageInfo
                {
                    damage = damageStat * damageMulti,
                    attacker = base.gameObject,
                    procCoefficient = coeff,
                    position = hurtBox.transform.position,
                    crit = base.RollCrit(),
                    damageType = DamageType.Stun1s
                };
                CharacterMainPlugin.ServerDamageContainer Ncontainer = new CharacterMainPlugin.ServerDamageContainer(normalDamageInfo, hurtBox.healthComponent.gameObject);
                CharacterMainPlugin.NetRequestDoDamage.Invoke(Ncontainer, null);

                Vector3 impactPos = hurtBox.collider.ClosestPoint(transform.position);
                // Uses the Dragon Fist impact effect at the hurt box surface nearest the body.
                CharacterMainPlugin.SpawnFX(Assets.DragonFistImpactFX, impactPos, Quaternion.identity, 1f);

                result = true;
            }
            if (hitGroups == null)
            {
                return false;
            }
            return result;
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only interruptions at Vehicle priority or above can end the channel early.
            return InterruptPriority.Vehicle;
        }
        
    }
}
