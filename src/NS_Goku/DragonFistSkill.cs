/*
 * Runs a timed dash attack as a character entity state, and does its work only on the
 * authoritative instance. OnEnter turns off gravity, adds an armor bonus bundle and spawns a
 * transparent dragon effect. Update holds the body still for the first 0.7 seconds, then launches
 * once along the aim direction and keeps forcing that velocity. From 1.5 seconds the dash eases
 * toward zero and the dragon fades out. Enemies in a sphere around the body take damage until 2.2
 * seconds, each hurt box group at most once. FixedUpdate returns to the main state at 2.5 seconds,
 * and OnExit undoes the gravity, layer, hip rotation and armor changes.
 */
using EntityStates;
using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NS_Goku
{
    public class DragonFistSkill : CharacterModSkillState
    {
        public const string SkillName = "Dragon Fist";

        public static float BaseKiCost = 225f;
        /// <summary>
        /// Multiplies damageStat for each hit, so a damageStat of 12 gives 240 per enemy.
        /// </summary>
        public const float SkillDamageMult = 20f;
        /// <summary>
        /// Seconds until FixedUpdate returns to the main state; the fade starts at 1.5 and the hit
        /// window closes at 2.2, both inside this time.
        /// </summary>
        public const float SkillDuration = 2.5f;
        /// <summary>
        /// Lower bound on dash speed: StartLaunch takes the larger of this and moveSpeed, so a
        /// moveSpeed of 7 still dashes at 40 units per second.
        /// </summary>
        public const float MovementMult = 40f;

        /// <summary>
        /// Wind-up in seconds during which Update zeroes velocity; after it the launch happens and
        /// the dragon fades in.
        /// </summary>
        private const float DragonAppearTime = 0.7f;

        /// <summary>
        /// Radius of the sphere around the body that is checked for enemies on every frame of the
        /// hit window.
        /// </summary>
        public const float SkillCollisionRadius = 4f;

        /// <summary>
        /// Dragon effect instance, moved every Update and destroyed in OnExit.
        /// </summary>
        private GameObject m_fx;
        /// <summary>
        /// Alpha written to every dragon renderer each frame: eased toward 0.25 during the dash,
        /// then toward 0 once the skill is ending.
        /// </summary>
        private float m_currentDragonModelAlpha;
        private MeshRenderer[] m_fxRenderers;

        /// <summary>
        /// Set once after 1.5 seconds; switches Update from forcing the dash velocity to easing it
        /// down, and stops the particles on the first such frame only.
        /// </summary>
        private bool m_endingSkill;

        private string AnimationStateName = "DragonFist_Skill_0";

        /// <summary>
        /// Both vectors are fixed at launch, so later aim changes don't steer the dash; they stay
        /// zero until StartLaunch runs.
        /// </summary>
        private Vector3 m_calculatedVelocity = Vector3.zero;
        private Vector3 m_startingDirection = Vector3.zero;

        /// <summary>
        /// Key under which the armor bundle is added in OnEnter and removed in OnExit; the two
        /// calls depend on it matching.
        /// </summary>
        private string m_bsbName = "DragonFistBONUS";
        private float m_baseArmorAdd = 50f;

        public static string GetSkillDescription()
        {
            return CharacterMainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) + "\nCharge forward and unleash a Fiery Dragon Fist, Dealing " + CharacterMainPlugin.CreateDamageDescription(GetDisplayBaseDamage()) + " to every enemy hit!";
        }

        /// <summary>
        /// Product of the per-hit multiplier and the shared baseDamageMult, turned into text for
        /// the description.
        /// </summary>
        public static string GetDisplayBaseDamage()
        {
            return (SkillDamageMult * baseDamageMult).ToString();
        }

        /// <summary>
        /// Makes StartLaunch compute direction and speed only on the first Update after the
        /// wind-up.
        /// </summary>
        private bool m_launched;

        /// <summary>
        /// Hurt box groups already struck during this use. Nothing here clears it, so an enemy
        /// takes one hit per dash even though overlaps are checked every frame.
        /// </summary>
        List<HurtBoxGroup> m_alreadyDamaged = new List<HurtBoxGroup>();
        private void StartLaunch()
        {
            if (m_launched == false)
            {
                m_launched = true;

                m_startingDirection = GetAimRayDirection();
                // Uses the larger of the two speeds: a moveSpeed of 50 gives 50 units per second
                // along the aim, and a moveSpeed of 10 gives 40.
                m_calculatedVelocity = (m_startingDirection * Mathf.Max(MovementMult, base.characterBody.moveSpeed));
                base.characterDirection.forward = m_calculatedVelocity.normalized;

                // The hip vector is the dash direction turned 90 degrees about the horizontal axis
                // perpendicular to it, so it lies in the dash's vertical plane; the flag tells the
                // model swap whether the dash points downward.
                Vector3 crossDirection = Vector3.Cross(Vector3.up, m_startingDirection);
                Vector3 axis = crossDirection.normalized;
                Vector3 hipRotationVector = Quaternion.AngleAxis(90f, axis) * m_startingDirection;
                m_characterModelSwap.SetHipRotationVector(hipRotationVector, m_startingDirection.y < 0f);

                // Leaves the ground so that a dash along the floor isn't held to it.
                base.characterMotor.Motor.ForceUnground();
                var w = new Wave
                {
                    amplitude = 0.4f,
                    frequency = 50f,
                    cycleOffset = 0f
                };
                ShakeEmitter.CreateSimpleShakeEmitter(transform.position, w, 1.8f, 100f, true);
            }
        }
        public override void OnEnter()
        {
            // Always true, so the OR below always turns off air control until the next collision.
            bool isAirDash = true;
            base.OnEnter();

            if (base.isAuthority)
            {
                base.PlayAnimationNetworked(AnimationStateName, 0.2f, 0);

                base.characterMotor.useGravity = false;
                base.characterMotor.Motor.ForceUnground();
                base.characterMotor.disableAirControlUntilCollision |= isAirDash;

                if (m_fx == null)
                {
                    // Update sets the position and orientation every frame, so the values given
                    // here matter only until then.
                    m_fx = CharacterMainPlugin.SpawnFX(Assets.DragonFistFX, Vector3.zero, Quaternion.Euler(m_calculatedVelocity.normalized), -1f);
                    m_fxRenderers = m_fx.GetComponentsInChildren<MeshRenderer>();

                    for (int i = 0; i < m_fxRenderers.Length; i++)
                    {
                        // Starts at zero alpha so the dragon stays invisible during the wind-up.
                        m_fxRenderers[i].materials[0].color = new Color(1f, 1f, 0f, 0f);
                    }
                }

                base.characterBody.isSprinting = false;

                CharacterMainPlugin.PlaySoundEvent(gameObject, Sounds.dragonfist, 100);
                CharacterMainPlugin.PlaySoundEvent(gameObject, Sounds.dragonfist_voice, 75);

                BonusStatBundle add_bundle = new BonusStatBundle(m_bsbName);
                add_bundle.AddBonusStat("armor", false, m_baseArmorAdd);
                GetBonusStatHandler().AddBonusStatBundle(add_bundle);

                // Marks this skill as not stunnable for its duration.
                m_canBeStunned = false;
            }
        }

        /// <summary>
        /// Drives the timeline by fixedAge: wind-up hold, one launch, forced dash, then easing out,
        /// with the effect, fade and hit checks alongside.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (base.isAuthority)
            {
                if (base.fixedAge > DragonAppearTime)
                {
                    if (m_launched == false)
                    {
                        StartLaunch();
                    }
                    else
                    {
                        base.characterMotor.Motor.ForceUnground();

                        if (m_endingSkill)
                        {
                            // Moves a deltaTime fraction of the way to zero each frame; at 60
                            // frames per second that is about 1.7 percent per frame, so the body
                            // slows gradually rather than stopping.
                            base.characterMotor.velocity = Vector3.Lerp(base.characterMotor.velocity, Vector3.zero, Time.deltaTime);
                        }
                        else
                        {
                            base.characterMotor.velocity = m_calculatedVelocity;
                        }
                        base.characterDirection.forward = base.characterMotor.velocity.normalized;                        
                    }
                }
                else
                {
                    // Holds the body in place during the wind-up, since gravity is off and the
                    // motor is ungrounded.
                    base.characterMotor.velocity = Vector3.zero;
                }

                if (m_fx != null)
                {
                    // Keeps the dragon 2 units ahead of the body and 0.4 up, facing along the
                    // launch direction; before launch the direction is zero, so the effect sits on
                    // the body.
                    m_fx.transform.position = transform.position + m_startingDirection * 2f + new Vector3(0, 0.4f, 0);
                    m_fx.transform.LookAt(transform.position + m_startingDirection * 10f);

                    if (base.fixedAge > DragonAppearTime)
                    {
                        if (base.fixedAge < 1.5f)
                        {
                            // At 60 frames per second each step closes about 8 percent of the
                            // remaining gap to 0.25.
                            m_currentDragonModelAlpha = Mathf.Lerp(m_currentDragonModelAlpha, 0.25f, Time.deltaTime * 5f);

                            // Moves the body onto the fakeActor layer each frame of the dash, and
                            // rebuilds the motor's collidable layers so the change takes effect;
                            // OnExit restores the default layer.
                            base.gameObject.layer = LayerIndex.fakeActor.intVal;
                            base.characterMotor.Motor.RebuildCollidableLayers();
                        }
                        else
                        {
                            // If we are in this phase and have not ended skill, stop the particles
                            if (!m_endingSkill)
                            {
                                m_endingSkill = true;
                                
                                ParticleSystem[] particleSystems = m_fx.GetComponentsInChildren<ParticleSystem>();
                                foreach (ParticleSystem p in particleSystems)
                                {
                                    // Stops emitting only, so particles already spawned finish
                                    // their lifetime.
                                    p.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                                }
                            }
                            
                            // Fades out twice as fast as the fade-in.
                            m_currentDragonModelAlpha = Mathf.Lerp(m_currentDragonModelAlpha, 0f, Time.deltaTime * 10f);
                        }
                    }

                    if (m_fxRenderers != null)
                    {
                        for (int i = 0; i < m_fxRenderers.Length; i++)
                        {
                            if (m_fxRenderers[i] != null && m_fxRenderers[i].materials != null)
                            {
                                // Overwrites the yellow spawn colour with orange at the current
                                // alpha on every frame, including before launch, when the alpha is
                                // still zero.
                                m_fxRenderers[i].materials[0].color = new Color(1f, 0.33f, 0f, m_currentDragonModelAlpha);
                            }
                        }
                    }
                }

                // Checks for hits from launch until 2.2 seconds, about 1.5 seconds of contact.
                if (m_launched && base.fixedAge < 2.2f)
                {
                    Collider[] collectedHurtBoxes = CollectEnemies(SkillCollisionRadius, transform.position);
                        
                    // The small shake fires only on frames that hit at least one new enemy.
                    if (ColliderDamage(collectedHurtBoxes, SkillDamageMult, 1f))
                    {
                        var w = new Wave
                        {
                            amplitude = 0.2f,
                            frequency = 50f,
                            cycleOffset = 0f
                        };

                        ShakeEmitter.CreateSimpleShakeEmitter(transform.position, w, 0.15f, 100f, true);
                    }                    
                }
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (base.isAuthority && base.fixedAge >= SkillDuration)
            {
                // Returns right after requesting the main state, so no further work runs this
                // tick.
                this.outer.SetNextStateToMain();
                return;
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            if (base.isAuthority)
            {
                base.PlayAnimationNetworked(IdleAnimationStateName, 0.2f, 0);

                base.characterMotor.useGravity = true;

                if (m_fx != null) Destroy(m_fx);

                base.ResetMainStateMovement();

                m_characterModelSwap.SetHipRotationVector(Vector3.zero, false);

                // Undoes the fakeActor layer set during the dash, and rebuilds so the motor
                // collides normally again.
                base.gameObject.layer = LayerIndex.defaultLayer.intVal;
                base.characterMotor.Motor.RebuildCollidableLayers();

                GetBonusStatHandler().RemoveBonusStatBundle(m_bsbName);
            }
        }

        private Collider[] CollectEnemies(float radius, Vector3 position)
        {
            // Gathers colliders on the entityPrecise layer within the radius of the position.
            return Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask);
        }

        /// <summary>
        /// Returns true when this call damages at least one enemy not already in m_alreadyDamaged.
        /// </summary>
        private bool ColliderDamage(Collider[] colliders, float damageMulti, float coeff)
        {
            bool result = false;
            // Keeps only colliders that carry a HurtBox on their own object.
            IEnumerable<Collider> collidersWithHurtBox = colliders.Where((Collider x) => x.GetComponent<HurtBox>() != null);
            foreach (Collider collider in collidersWithHurtBox)
            {
                HurtBox hurtBox = collider.GetComponentInChildren<HurtBox>();
                // Skips its own health component, groups that were already hit, and targets on the
                // same team.
                if (hurtBox == null || hurtBox.healthComponent == base.healthComponent || m_alreadyDamaged.Where((HurtBoxGroup x) => x == hurtBox.hurtBoxGroup).Count() > 0 || hurtBox.teamIndex == teamComponent.teamIndex)
                {
                    continue;
                }
                m_alreadyDamaged.Add(hurtBox.hurtBoxGroup);
                var normalDamageInfo = new DamageInfo
                {
                    damage = damageStat * damageMulti,
                    attacker = base.gameObject,
                    procCoefficient = coeff,
                    position = hurtBox.transform.position,
                    crit = base.RollCrit()
                };
                CharacterMainPlugin.ServerDamageContainer Ncontainer = new CharacterMainPlugin.ServerDamageContainer(normalDamageInfo, hurtBox.healthComponent.gameObject);
                // The damage is sent as a request that carries the DamageInfo and the target's
                // health component object.
                CharacterMainPlugin.NetRequestDoDamage.Invoke(Ncontainer, null);

                // Puts the impact effect on the hurt box surface nearest the body.
                Vector3 impactPos = hurtBox.collider.ClosestPoint(transform.position);
                CharacterMainPlugin.SpawnFX(Assets.DragonFistImpactFX, impactPos, Quaternion.identity, 1f);

                result = true;
            }
            if (m_alreadyDamaged == null)
            {
                return false;
            }
            return result;
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only interruptions at Vehicle priority or above can end this state early, so Skill
            // or Pain priorities cannot.
            return InterruptPriority.Vehicle;
        }


    }
}
