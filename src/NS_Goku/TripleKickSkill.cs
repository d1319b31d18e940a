/*
 * Three-kick melee combo for the primary skill. OnEnter builds the kick table and starts the first
 * kick. Update lands each kick's hit at a set fraction of its animation, then lets a held primary
 * button chain the next kick after a short window. FixedUpdate keeps normal movement and returns
 * to the main state once the current kick's animation time runs out. Hits come from a sphere in
 * front of the character and are sent to the server once per enemy hurt box group; any hit grants
 * ki, and with Kaioken active the combo wraps back to the first kick.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NS_Goku
{
    /// <summary>
    /// One step of the combo: AnimStateName is the state played, AnimName the clip used for timing,
    /// and AnimTimeUntilHit the fraction of the timed duration at which damage lands.
    /// </summary>
    internal struct MeleeAttackData
    {
        public string AnimStateName;
        public string AnimName;
        public int AnimLayer;
        public uint SwingSoundID;
        public uint SwingVoiceSoundID;
        public float AnimTimeUntilHit;

        public MeleeAttackData(string NewAnimStateName, string NewAnimName, int NewAnimLayer, uint NewSwingSoundID, uint NewSwingVoiceSoundID, float NewAnimTimeUntilHit)
        {
            this.AnimStateName = NewAnimStateName;
            this.AnimName = NewAnimName;
            this.AnimLayer = NewAnimLayer;
            this.SwingSoundID = NewSwingSoundID;
            this.SwingVoiceSoundID = NewSwingVoiceSoundID;
            this.AnimTimeUntilHit = NewAnimTimeUntilHit;
        }
    }

    public class TripleKickSkill : CharacterModSkillState
    {
        private MeleeAttackData[] m_meleeAttacks;
        /// <summary>
        /// Seconds since the current kick started, reset by DoAttack; m_attackIndex is the kick in
        /// progress or, once it has landed, the next one to start.
        /// </summary>
        private float m_attackTimer;
        private int m_attackIndex;
        private bool m_nextAttackAvailable = true;
        private bool m_damageApplied;

        /// <summary>
        /// Multiplier on damageStat; the sphere of radius 2.5 sits 1 unit ahead of the character
        /// and keeps only colliders within 3 units vertically, with 0.75 as the proc coefficient.
        /// </summary>
        private static float groundedDamage = 3f;
        private float groundedForwardOffset = 1f;
        private float groundedRadius = 2.5f;
        private float groundedMaxYDiff = 3f;
        private float groundedCoef = 0.75f;

        /// <summary>
        /// Fraction of max ki gained per kick that hits anything, not per enemy hit.
        /// </summary>
        private const float m_kiGainPercentPerHit = 0.05f;
        private const int m_swingVoiceChance = 33;

        private float currentAnimDuration;

        public override void OnEnter()
        {
            base.OnEnter();
            if (base.isAuthority)
            {
                if (m_meleeAttacks == null)
                {
                    m_meleeAttacks = new MeleeAttackData[]
                    {
                        new MeleeAttackData("Primary_Ability_0",
                        "RMidKick",
                        0,
                        Sounds.primary_swing_0,
                        Sounds.primary_swing_voice_0,
                        0.32f),

                        new MeleeAttackData
                        ("Primary_Ability_1",
                        "RhiKick",
                        0,
                        Sounds.primary_swing_1,
                        Sounds.primary_swing_voice_1,
                        0.3f),

                        new MeleeAttackData
                        ("Primary_Ability_2",
                        "HMAWAK",
                        0,
                        Sounds.primary_swing_2,
                        Sounds.primary_swing_voice_2,
                        0.35f),
                    };
                }

                // Slower base animation, but attack speed can raise it up to 3×; e.g. attackSpeed
                // 4 gives 2.5 × 0.8 = 2.0.
                this.m_animationSpeedMulti = 0.8f;
                this.m_skillAttackSpeedCap = 3.0f;

                this.m_attackIndex = 0;
                this.m_allowHover = true;

                DoAttack();
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.isAuthority)
            {
                ProcessMainStateMovement();

                // Because DoAttack resets the timer, chaining another kick delays this exit.
                if (this.m_attackTimer >= this.currentAnimDuration)
                {
                    if (base.isAuthority)
                    {
                        this.outer.SetNextStateToMain();
                    }
                    return;
                }
            }
        }

        public override void Update()
        {
            base.Update();
            if (base.isAuthority)
            {
                if (m_nextAttackAvailable)
                {
                    // Holding the button is enough, since DoAttack itself checks availability and
                    // the end of the table.
                    if (base.inputBank.skill1.down)
                    {
                        DoAttack();
                    }
                }

                if (this.m_attackIndex < m_meleeAttacks.Length)
                {
                    if (!this.m_damageApplied)
                    {
                        // Example: a kick timed at 0.8 s with fraction 0.32 lands after 0.256 s.
                        if (this.m_attackTimer > this.currentAnimDuration * this.m_meleeAttacks[this.m_attackIndex].AnimTimeUntilHit)
                        {
                            ApplyDamage();
                        }
                    }
                    else
                    {
                        // The next kick opens 0.25 of the duration after the hit fraction: 0.32 +
                        // 0.25 = 0.57, or 0.456 s for a 0.8 s kick. The index then advances,
                        // reaching 3 after the last kick, so no further hits or kicks occur.
                        if (!this.m_nextAttackAvailable && this.m_attackTimer > currentAnimDuration * (this.m_meleeAttacks[this.m_attackIndex].AnimTimeUntilHit + 0.25f))
                        {
                            this.m_nextAttackAvailable = true;
                            this.m_attackIndex += 1;
                            if (GetTransformationHandler() != null)
                            {
                                // With Kaioken active the index wraps to 0, so holding the button
                                // repeats the combo without end.
                                if(GetTransformationHandler().IsTransformationActive(ETransformationType.KAIOKEN) && m_attackIndex == m_meleeAttacks.Length)
                                {
                                    m_attackIndex = 0;
                                }
                            }
                        }
                    }
                }
                // Advanced after the checks, so the hit test uses the time accumulated up to the
                // previous frame.
                this.m_attackTimer += Time.deltaTime;
            }
        }

        public static string GetDisplayBaseDamage()
        {
            // Shown as a percentage: 3 × 100 gives "300".
            return (groundedDamage * baseDamageMult).ToString();
        }

        public static string GetSkillDescription()
        {
            return "Unleashes a trio of kicks! \n" +
                "Dealing " + CharacterMainPlugin.CreateDamageDescription(GetDisplayBaseDamage()) + " each!\n" +
                "Gain " + CharacterMainPlugin.ColorText((m_kiGainPercentPerHit * 100.0f).ToString() + "% Ki", CharacterMainPlugin.KI_HEX_COLOUR) + " Per Hit!";
        }

        private void DoAttack()
        {
            if (m_nextAttackAvailable && m_attackIndex < m_meleeAttacks.Length)
            {
                var data = m_meleeAttacks[m_attackIndex];
                // The duration comes from the clip and attack speed and also sets how long aim
                // mode lasts.
                currentAnimDuration = GetAnimationTime(data.AnimName);
                base.StartAimMode(this.currentAnimDuration, false);

                PlayAnimationNetworked(data.AnimStateName, 0.15f, data.AnimLayer);

                CharacterMainPlugin.PlaySoundEvent(base.characterBody.gameObject, data.SwingSoundID, 100);
                // The swing sound always plays; the voice line gets the 33 chance value.
                CharacterMainPlugin.PlayVoiceSoundEvent(base.characterBody.gameObject, data.SwingVoiceSoundID, m_swingVoiceChance);

                this.m_nextAttackAvailable = false;
                // Clears the flags and timer so Update times this kick from zero.
                this.m_damageApplied = false;
                this.m_attackTimer = 0;
            }
        }

        private void ApplyDamage(bool lastHit = false)
        {
            //floor hit flip
            bool lastFlipped = m_attackIndex != 0 && (m_attackIndex) % 2 != 0;

            Vector3 aimDir = GetAimRayDirection();
            aimDir.y = 0;

            // Odd indexes (the second kick) raise the effect by 1 unit and roll it 180°; indexes 0
            // and 2 use it unchanged.
            Vector3 aimFXPos = transform.position + (lastFlipped ? new Vector3(0.0f, 1.0f, 0.0f) : Vector3.zero);
            Quaternion aimFXRot = Quaternion.LookRotation(aimDir, Vector3.up) * Quaternion.Euler(0, 0, (lastFlipped ? 180 : 0));

            var fxGO = CharacterMainPlugin.SpawnFX(Assets.PrimaryAttackFX, aimFXPos, aimFXRot, 2.0f);
            // Parented so the effect follows the character for its 2 seconds.
            fxGO.transform.SetParent(transform);

            Collider[] colliders = CollectEnemies(groundedRadius, transform.position + characterDirection.forward * groundedForwardOffset, groundedMaxYDiff);

            // The hit sound and ki gain happen once per kick however many enemies are hit;
            // m_damageApplied is set even on a miss, so each kick tries exactly once.
            if (ColliderDamage(colliders, groundedDamage, groundedCoef))
            {
                CharacterMainPlugin.PlaySoundEvent(base.characterBody.gameObject, Sounds.melee_hit, 100);
                GetKiHandler().AddCurrentKi(m_kiGainPercentPerHit * GetKiHandler().GetMaxKi());
            }

            m_damageApplied = true;
        }

        private Collider[] CollectEnemies(float radius, Vector3 position, float maxYDiff)
        {
            // The vertical filter measures from the character's own position, not the sphere
            // centre, to each collider's closest point.
            return Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask).Where(x => Mathf.Abs(x.ClosestPoint(base.transform.position).y - base.transform.position.y) <= maxYDiff).ToArray();
        }

        private bool ColliderDamage(Collider[] colliders, float damageMulti, float coeff)
        {
            IEnumerable<Collider> collidersWithHurtBox = colliders.Where((Collider x) => x.GetComponent<HurtBox>() != null);
            List<HurtBoxGroup> hitGroups = new List<HurtBoxGroup>();
            foreach (Collider collider in collidersWithHurtBox)
            {
                HurtBox hurtBox = collider.GetComponentInChildren<HurtBox>();
                // Skips the caster's own health component, hurt box groups already hit (one damage
                // per enemy even with several colliders), and targets on the same team.
                if (!(hurtBox == null) && !(hurtBox.healthComponent == this.healthComponent) && hitGroups.Where((HurtBoxGroup x) => x == hurtBox.hurtBoxGroup).Count() <= 0 && hurtBox.teamIndex != this.teamComponent.teamIndex)
                {
                    HealthComponent healthComponent = hurtBox.healthComponent;
                    hitGroups.Add(hurtBox.hurtBoxGroup);

                    // Damage is damageStat × the multiplier, with a crit rolled per target; the
                    // request is sent with no user.
                    CharacterMainPlugin.ServerDamageContainer serverDamageContainer = new CharacterMainPlugin.ServerDamageContainer(
                        new DamageInfo()
                        {
                            damage = this.damageStat * damageMulti,
                            attacker = base.gameObject,
                            procCoefficient = coeff,
                            position = hurtBox.transform.position,
                            crit = base.RollCrit()
                        },
                        hurtBox.healthComponent.gameObject
                    );

                    CharacterMainPlugin.NetRequestDoDamage.Invoke(serverDamageContainer, null);

                    var closestPoint = hurtBox.collider.ClosestPoint(base.transform.position);
                    CharacterMainPlugin.SpawnFX(Assets.HitFX, closestPoint, Quaternion.identity, 1);
                }
            }
            if (hitGroups == null)
            {
                return false;
            }
            // True when at least one group was damaged.
            return hitGroups.Count() > 0;
        }

        public override void OnExit()
        {
            // The idle animation is sent only from the authority, but movement is reset on every
            // instance before the base exit.
            if (base.isAuthority)
            {
                PlayAnimationNetworked(IdleAnimationStateName, 0.15f);
                CharacterMainPlugin.DebugLog("TripleKick OnExit()!");
            }
            ResetMainStateMovement();
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Reports Pain as the lowest interrupt priority this state accepts.
            return InterruptPriority.Pain;
        }
    }
}
