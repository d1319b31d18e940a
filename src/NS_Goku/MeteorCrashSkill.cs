/*
 * Channelled skill that flies the character along the aim direction with gravity off and strikes
 * the area in front of it on a repeating timer while draining ki. On the authority, OnEnter
 * disables gravity, spawns a looping effect and adds an armor bonus bundle under a fixed name.
 * OnExit restores gravity, destroys the effect and removes the bundle under that same name. Update
 * runs in two phases: while channelling, it sets velocity, counts down the attack timer, calls
 * ApplyDamage and drains ki. After ki runs out or the button is released, the finish phase pushes
 * the character backward for 0.8 s and then returns to the main state.
 */
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using RoR2;
using UnityEngine;
using static NS_Goku.CharacterMainPlugin;

namespace NS_Goku
{
    public class MeteorCrashSkill : CharacterModSkillState
    {
        public static string m_skillName = "Meteor Crash";

        private float groundedForwardOffset = 1f;

        private float groundedRadius = 2.5f;

        private float groundedMaxYDiff = 3f;

        /// <summary>
        /// Proc coefficient placed in each hit's DamageInfo.
        /// </summary>
        private float groundedCoef = .75f;

        /// <summary>
        /// Minimum flight speed; Update uses the larger of this and the body's moveSpeed.
        /// </summary>
        private float m_skillMovementSpeed = 17.5f;

        /// <summary>
        /// Seconds of fixedAge before ki starts draining and before releasing the button can end
        /// the skill.
        /// </summary>
        private float m_minTimeExecuting = 1f;

        private string m_startAnimName = "MeteorCrash_0";

        private string m_endAnimName = "MeteorCrash_End";

        /// <summary>
        /// Seconds between strikes at an attack-speed scale of 1.
        /// </summary>
        private float m_attackTimerMax = 0.22f;

        /// <summary>
        /// Starts at 0, so the first channelling Update strikes immediately.
        /// </summary>
        private float m_attackTimer;

        private GameObject m_loopingFX;

        private bool m_shouldFinish;

        private float m_timeFinished;

        /// <summary>
        /// The same name is used to add the armor bundle in OnEnter and to remove it in OnExit.
        /// </summary>
        public const string m_bsbName = "MeteorCrashBonus";

        private const float m_baseArmorAdd = 40f;

        /// <summary>
        /// Drives both the real per-hit damage in ApplyDamage and, multiplied by baseDamageMult,
        /// the number shown in the description.
        /// </summary>
        private static float m_damagePerHitPercent = KingUtil.PercentToMult(400);

        /// <summary>
        /// In this class the start cost appears only in description text; the per-second cost is
        /// spent in Update, scaled by the skill slot's cooldownScale.
        /// </summary>
        public static float m_kiCostPerSecond = 15;
        public static float m_startKiCost = 12;

        private Vector3 m_directionFinished = Vector3.zero;

        private float currentAnimDuration;

        private void ResetAttackTimer()
        {
            m_attackTimer = m_attackTimerMax;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (base.isAuthority)
            {
                m_animationSpeedMulti = 1f;
                m_skillAttackSpeedCap = 3f;
                PlayAnimationNetworked(m_startAnimName, 0f, 0);
                base.characterMotor.useGravity = false;
                PlayVoiceSoundEvent(base.gameObject, Sounds.meteorcrash_voices, 70);
                m_loopingFX = SpawnFX(Assets.MeteorCrashFX, transform.position, Quaternion.identity, -1);
                var bonusStatBundle = new BonusStatBundle(m_bsbName);
                bonusStatBundle.AddBonusStat("armor", false, m_baseArmorAdd);
                GetBonusStatHandler().AddBonusStatBundle(bonusStatBundle);
            }
        }

        private float GetAttackSpeedScale()
        {
            // Worked example: an attack speed of 2.0 gives a scale of 1.5, so the 0.22 s timer
            // runs out in about 0.147 s.
            return 1 + ((base.characterBody.attackSpeed - 1) * 0.5f); //scale attack speed by half attack spd
        }

        public override void Update()
        {
            base.Update();
            if (!base.isAuthority) return;
            if (m_shouldFinish == false)
            {
                // Velocity is set fresh each frame: zero while an enemy hurtbox lies within 1
                // unit, otherwise the aim direction times max(17.5, moveSpeed), so the character
                // holds position against targets.
                base.characterMotor.velocity = GetAimRayDirection() * ((ShouldStopMoving() ? 0f : Mathf.Max(m_skillMovementSpeed, base.characterBody.moveSpeed)));

                if (m_attackTimer > 0)
                {
                    // The countdown is scaled by GetAttackSpeedScale; once it reaches zero or
                    // below, the else branch strikes and refills the timer.
                    m_attackTimer -= Time.deltaTime * GetAttackSpeedScale();
                }
                else
                {
                    ApplyDamage();
                    ResetAttackTimer();
                    GetAnimationTime(base.characterDirection.modelAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name);
                    PlaySoundEvent(base.gameObject, Sounds.swings, 100);
                }

                StartAimMode(1f, true);

                if (m_loopingFX != null)
                {
                    m_loopingFX.transform.position = transform.position + GetAimRayDirectionXZ();
                    m_loopingFX.transform.rotation = Quaternion.LookRotation(GetAimRayDirectionXZ(), Vector3.up);
                }

                // Forced ungrounding every frame keeps the motor treating the character as
                // airborne while gravity is off.
                if (base.characterMotor.isGrounded)
                {
                    base.characterMotor.Motor.ForceUnground();
                }

                if (base.fixedAge >= m_minTimeExecuting)
                {
                    // Per-frame drain; at 60 fps with a cooldownScale of 1 that is 15 / 60 = 0.25
                    // ki per frame, and a lower cooldownScale drains less.
                    var kiDrain = m_kiCostPerSecond * activatorSkillSlot.cooldownScale * Time.deltaTime;
                    GetKiHandler().AddCurrentKi(-kiDrain);
                }

                // Running out of ki ends the channel at any time, but releasing the button counts
                // only after m_minTimeExecuting, so a quick tap still channels for one second.
                if (GetKiHandler().GetCurrentKi() <= 0f || (base.inputBank.skill2.down == false && base.fixedAge >= m_minTimeExecuting))
                {
                    OnMeteorCrashFinish();
                }
            }
            else
            {
                //fancy punt animation
                float forceAddStartTime = 0.8f;
                // weight is the finish time still remaining, falling from 0.8 to 0; the clamp
                // keeps it from going negative.
                float weight = m_timeFinished + forceAddStartTime - Time.time;
                weight = Mathf.Clamp(weight, 0f, weight);
                if(Time.time > m_timeFinished + forceAddStartTime)
                {
                    outer.SetNextStateToMain();
                    return;
                }

                base.characterDirection.moveVector = m_directionFinished;
                if (base.characterMotor.isGrounded) base.characterMotor.Motor.ForceUnground();
                // weight / 0.8 maps the vertical speed from +20 at the start down to −20 at the
                // end; halfway (weight 0.4) it is 0.
                var yVelocity = Mathf.Lerp(-20f, 20f, weight / forceAddStartTime);
                // Pushes backward along the flat aim direction stored at finish, at 15 units per
                // second.
                base.characterMotor.velocity = ((-m_directionFinished * 15f) + new Vector3(0f, yVelocity, 0f));
            }
        }

        public static string GetDisplayBaseDamage()
        {
            return (m_damagePerHitPercent * baseDamageMult).ToString();
        }
        public static string GetSkillDescription()
        {
            return CreateKiCostDescription(m_startKiCost.ToString()) + "\nRapidly unleash a barrage of strikes! \nDealing " + CreateDamageDescription((m_damagePerHitPercent * baseDamageMult).ToString()) + " for each one!\n" + ColorText("Holding this skill drains ", EXTRAINFO_HEX_COLOUR) + ColorText(m_kiCostPerSecond + " Ki ", KI_HEX_COLOUR) + ColorText("per second.", EXTRAINFO_HEX_COLOUR);
        }

        private void OnMeteorCrashFinish()
        {
            // The finish time and flat direction are stored so the finish branch of Update can
            // time and aim the push.
            m_shouldFinish = true;
            m_timeFinished = Time.time;
            m_directionFinished = GetAimRayDirectionXZ();
            // OnExit checks the effect again, so leaving mid-channel still removes it.
            if (m_loopingFX != null) EntityState.Destroy(m_loopingFX);
            PlayAnimationNetworked(m_endAnimName, 0f, 0);
            PlaySoundEvent(base.gameObject, Sounds.jump, 100);
        }

        private bool ShouldStopMoving()
        {
            // A 1-unit sphere at the character's own position, with the same 3-unit vertical
            // filter.
            Collider[] hitColliders = CollectEnemies(1f, transform.position, groundedMaxYDiff);
            IEnumerable<Collider> enemies = hitColliders.Where(x => x.GetComponent<HurtBox>() != null);
            // Only hurtboxes on another team count, so allies never stop the flight.
            int countEnemies = enemies.Where(x => x.GetComponent<HurtBox>().teamIndex != base.teamComponent.teamIndex).Count();
            return countEnemies > 0;
        }

        private bool ApplyDamage()
        {
            var didHit = false;
            var dir = GetAimRayDirection();
            dir.y = 0; //makes the fx face flat

            var position = transform.position;
            // A random roll about the forward axis varies each strike effect's orientation.
            var lookRotation = Quaternion.LookRotation(dir, Vector3.up) * Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
            var instance = SpawnFX(Assets.PrimaryAttackFX, position, lookRotation, 2f);
            instance.transform.SetParent(transform);

            // Hit sphere of radius 2.5 centred 1 unit ahead of the facing direction.
            Collider[] hitColliders = CollectEnemies(groundedRadius, transform.position + base.characterDirection.forward * groundedForwardOffset, groundedMaxYDiff);

            // The hit sound plays once per strike, only when at least one target was damaged.
            if (ColliderDamage(hitColliders, m_damagePerHitPercent, groundedCoef)) 
            { 
                PlaySoundEvent(base.characterBody.gameObject, Sounds.melee_hit, 100);
                didHit = true;
            }

            return didHit;
        }

        private Collider[] CollectEnemies(float radius, Vector3 position, float maxYDiff)
        {
            // The vertical filter is measured from the character's position, not from the sphere
            // centre.
            return Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask).Where(x => Mathf.Abs(x.ClosestPoint(transform.position).y - transform.position.y) <= maxYDiff).ToArray();
        }

        private bool ColliderDamage(Collider[] colliders, float damageMulti, float coeff)
        {
            IEnumerable<Collider> collidersWithHurtBox = colliders.Where((Collider x) => x.GetComponent<HurtBox>() != null);
            List<HurtBoxGroup> hitGroups = new List<HurtBoxGroup>();
            foreach (Collider collider in collidersWithHurtBox)
            {
                HurtBox hurtBox = collider.GetComponentInChildren<HurtBox>();

                // Skips the character's own health, any HurtBoxGroup already hit this strike (so
                // an enemy with several hurtboxes takes one hit) and same-team targets.
                if (hurtBox != null && hurtBox.healthComponent != base.healthComponent && hitGroups.Where((HurtBoxGroup x) => x == hurtBox.hurtBoxGroup).Count() <= 0 && hurtBox.teamIndex != base.teamComponent.teamIndex)
                {
                    hitGroups.Add(hurtBox.hurtBoxGroup);
                    
                    var serverDamageContainer = new ServerDamageContainer(new DamageInfo
                    {
                        damage = damageStat * damageMulti,
                        attacker = base.gameObject,
                        procCoefficient = coeff,
                        position = hurtBox.transform.position,
                        crit = base.RollCrit()
                    }, hurtBox.healthComponent.gameObject);

                    // Damage is sent through NetRequestDoDamage together with the target's health
                    // object, with crit rolled separately for each target.
                    NetRequestDoDamage.Invoke(serverDamageContainer, null);

                    var closestHitPoint = hurtBox.collider.ClosestPoint(transform.position);
                    SpawnFX(Assets.HitFX, closestHitPoint, Quaternion.identity, 1f);
                }
            }

            if (hitGroups == null)
            {
                return false;
            }

            return hitGroups.Count > 0;
        }

        public override void OnExit()
        {
            if (base.isAuthority)
            {
                PlayAnimationNetworked(IdleAnimationStateName, 0.15f, 0);
                base.characterMotor.useGravity = true;
                if (m_loopingFX != null) EntityState.Destroy(m_loopingFX);
                // Removes the armor bundle by the name it was added under in OnEnter.
                GetBonusStatHandler().RemoveBonusStatBundle(m_bsbName);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Pain;
        }
    }
}
