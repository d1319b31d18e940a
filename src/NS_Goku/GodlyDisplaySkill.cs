/*
 * Runs a teleporting multi-strike skill state. On entering, the authoritative instance suspends
 * gravity, schedules the body to be hidden and queues every nearby enemy hurtbox. Update then
 * jumps onto the first queued enemy once per attack interval, damages it and drops it from the
 * queue, gathering enemies again whenever the queue empties. Once the skill duration passes or no
 * targets remain, DoRoar moves the character back to where it started and hits everything in range
 * harder and with knockback. The state returns to main after the roar's duration, and
 * non-authority instances skip all of this logic.
 */
using EntityStates;
using RoR2;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NS_Goku
{
    public class GodlyDisplaySkill : CharacterModSkillState
    {
        // characterstate
        public const string SkillName = "Godly Display";
        /// <summary>
        /// Ki cost shown in the description text; it is static but not const, so it can be changed
        /// at runtime.
        /// </summary>
        public static float BaseKiCost = 400; 
        public const float SkillDamageMult = 6; 
        public const float SkillCollisionRadius = 5; 
        /// <summary>
        /// Not read by this class.
        /// </summary>
        public const float MinSkillTime = 1.5f; 
        public const float SkillStartupTime = 0.6f; 
        public const float SkillRange = 50; 

        /// <summary>
        /// Strikes happen only while fixedAge is between SkillStartupTime and this value, and
        /// passing it forces the roar.
        /// </summary>
        private const float SkillDuration = 3f; 
        private const float RoarSkillDuration = 0.9f; 
        private const float RoarDamageMult = 10f; 
        /// <summary>
        /// Base gap between strikes, before it is divided by attack speed. It is also the delay
        /// before the body is first hidden.
        /// </summary>
        private const float m_baseAttackTimerMax = 0.3f; 
        /// <summary>
        /// Divided by attack speed once in OnEnter. At attack speed 1.5 it becomes 0.3 / 1.5 =
        /// 0.2s, which gives roughly a dozen strikes across the 0.6s–3s window.
        /// </summary>
        private float m_attackTimerMax = m_baseAttackTimerMax;

        /// <summary>
        /// Starts at 0, so the first strike lands on the first Update after the startup time.
        /// </summary>
        private float m_attackTimer; 
        public static string GetSkillDescription()
        {
            // Builds the tooltip from the Ki cost and the strike and roar damage. The damage
            // strings come from the multipliers below scaled by baseDamageMult.
            return CharacterMainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) + "\nrapidly teleport and strike all nearby enemies dealing " + CharacterMainPlugin.CreateDamageDescription(GetDisplayBaseDamage()) + "!\n"
                + "Finishes off with a powerful roar dealing " + CharacterMainPlugin.CreateDamageDescription(GetDisplayRoarDamage()) + " to all nearby enemies!\n" 
                + CharacterMainPlugin.ColorText("The number of strikes increases based on attack speed", CharacterMainPlugin.EXTRAINFO_HEX_COLOUR);
        }

        public static string GetDisplayBaseDamage() 
        {
            return (SkillDamageMult * baseDamageMult).ToString(); 
        }

        public static string GetDisplayRoarDamage()
        {
            return (RoarDamageMult * baseDamageMult).ToString(); 
        }

        private string StartAnimationStateName = "GodlyDisplay_Skill_0"; 
        /// <summary>
        /// Latches true once DoRoar has run, so the roar fires only once and the strike loop stops.
        /// </summary>
        private bool m_startingRoar; 
        /// <summary>
        /// Queue of targets, one hurtbox per HurtBoxGroup. Strikes consume it from the front.
        /// </summary>
        private List<HurtBox> m_enemyList = new List<HurtBox>(); 

        public override void OnEnter()
        {
            base.OnEnter();

            // Everything below, including enemy collection and the buff request, happens only on
            // the instance with authority.
            if (!isAuthority)
            {
                return;
            }

            m_attackTimerMax /= characterBody.attackSpeed; 

            PlayAnimationNetworked(StartAnimationStateName, 0.25f, 0);

            characterMotor.useGravity = false; 

            // If nothing is in range, the list stays empty and the first Update goes straight to
            // the roar.
            m_enemyList.AddRange(CollectEnemies(SkillRange)); 

            // Requests a buff on this body that lasts the full SkillDuration, passing the buff
            // index, duration and body in the container.
            CharacterMainPlugin.ServerBuffContainer serverBuffContainer = new CharacterMainPlugin.ServerBuffContainer((BuffIndex)3, SkillDuration, characterBody);
            CharacterMainPlugin.NetRequestGiveBuff.Invoke(serverBuffContainer, null);

            // The hide is delayed by one base attack interval rather than applied at once.
            m_characterModelSwap.Invoke("AddHideBodyCounter", m_baseAttackTimerMax);

            // Saved so the roar and OnExit can put the character back where the skill began.
            m_startingPosition = transform.position;

            m_canBeStunned = false;
            // The start voice line plays only when at least one target was found.
            if (m_enemyList.Count > 0)
            {
                CharacterMainPlugin.PlayVoiceSoundEvent(gameObject, Sounds.godlydisplay_start); 
            }
        }
        /// <summary>
        /// animStartID and animEndID bound the strike animation suffix, which cycles 1, 2, 1, 2
        /// through PlayAttackAnim.
        /// </summary>
        private const int animStartID = 1;
        private const int animEndID = 2;
        private int animID = animStartID; 

        public override void Update()
        {
            base.Update();

            if (!isAuthority)
            {
                return;
            }

            // The timer only counts down when no strike fires that frame, so the real gap is the
            // timer plus about one frame.
            if (!m_startingRoar && fixedAge >= SkillStartupTime && fixedAge < SkillDuration)
            {
                if (m_attackTimer <= 0)
                {
                    m_attackTimer = m_attackTimerMax; 

                    if(m_enemyList.Count > 0)
                    {
                        HurtBox enemyHurtBox = m_enemyList[0]; 
                        // A queued hurtbox whose object was destroyed compares equal to null in
                        // Unity. It is skipped without a strike but still removed below.
                        if(enemyHurtBox != null)
                        {
                            // Snaps the motor onto the target's position. characterDirection then
                            // faces from the new position toward the target.
                            characterMotor.Motor.SetPosition(enemyHurtBox.transform.position, false); 
                            characterDirection.moveVector = (enemyHurtBox.transform.position - transform.position).normalized;  

                            DamageEnemy(enemyHurtBox, SkillDamageMult, 1); 
                            
                            Wave wave = new Wave 
                            {
                                amplitude = 0.1f,
                                frequency = 50f,
                                cycleOffset = 0f
                            };
                            ShakeEmitter.CreateSimpleShakeEmitter(transform.position, wave, 0.1f, SkillRange, true);

                            // Shows the body for this strike. The hide is rescheduled at 80% of
                            // the interval, so the model flickers visible between teleports.
                            m_characterModelSwap.RemoveHideBodyCounter(); 
                            m_characterModelSwap.Invoke("AddHideBodyCounter", m_attackTimer * 0.8f); 

                            PlayAttackAnim(); 

                            CharacterMainPlugin.PlaySoundEvent(gameObject, Sounds.dodges); 
                        }

                        m_enemyList.RemoveAt(0);

                        // Gathers enemies again from the current position, which is the last
                        // target's spot, so the chain can keep going while enemies remain nearby.
                        if(m_enemyList.Count == 0)
                        {
                            m_enemyList.AddRange(CollectEnemies(SkillRange)); 
                        }
                    }
                }

                else
                {
                    m_attackTimer -= Time.deltaTime; 
                }
            }

            // Triggers the roar on timeout, or as soon as the queue is empty, including when a
            // refill found no one.
            if (fixedAge > SkillDuration || m_enemyList.Count == 0)
            {
                if (!m_startingRoar)
                {
                    m_startingRoar = true;

                    DoRoar(); 
                }
            }

            // Zeroed every frame so teleports leave no drift and the character hangs in place
            // without gravity.
            characterMotor.velocity = Vector3.zero;

            // m_roarTime stays -1 until DoRoar sets it, and m_startingRoar guards this check, so
            // the exit timer starts only from the roar.
            if(m_startingRoar && fixedAge > m_roarTime + RoarSkillDuration)
            {
                outer.SetNextStateToMain(); 
            }
        }

        private float m_roarTime = -1; 
        private void DoRoar()
        {
            m_roarTime = fixedAge; 
            // Drops any pending hide and removes one hide count so the body is visible for the
            // roar.
            m_characterModelSwap.CancelInvoke("AddHideBodyCounter");
            m_characterModelSwap.RemoveHideBodyCounter();

            PlayAnimationNetworked("GodlyDisplay_Skill_Roar", 0.1f, 0); 

            characterMotor.Motor.SetPosition(m_startingPosition, false);

            // Gathers from the starting position, not from the last strike location, because the
            // motor was just moved back.
            m_enemyList = CollectEnemies(SkillRange);

            foreach (HurtBox enemyHurtBox in m_enemyList)
            {
                // The roar passes withForce, so targets are pushed 500 units away from the caster.
                // Ordinary strikes pass no force.
                DamageEnemy(enemyHurtBox, RoarDamageMult, 1, true); 
            }

            // Leaves the queue empty so the strike loop has nothing left after the roar.
            m_enemyList.Clear(); 

            CharacterMainPlugin.PlaySoundEvent(gameObject, Sounds.dodges);

            Wave wave = new Wave
            {
                amplitude = 0.4f,
                frequency = 50f,
                cycleOffset = 0f
            };
            ShakeEmitter.CreateSimpleShakeEmitter(transform.position, wave, RoarSkillDuration, SkillRange, true);

            CharacterMainPlugin.SpawnFX(Assets.GodlyDisplayRoarFX, transform.position, Quaternion.identity, FXDuration);

            CharacterMainPlugin.PlayVoiceSoundEvent(gameObject, Sounds.godlydisplay_roar);
            
        }

        private void PlayAttackAnim()
        {
            PlayAnimationNetworked("GodlyDisplay_Skill_" + animID, 0f, 0);

            animID++; 
            if(animID > animEndID)
            {
                animID = animStartID; 
            }
        }

        private List<HurtBox> CollectEnemies(float radius)
        {
            // Keeps only colliders that carry a HurtBox. The HurtBox is then read from the
            // collider or its children.
            var hurtBoxColliders = Physics.OverlapSphere(transform.position, radius, LayerIndex.entityPrecise.mask).Where(x => x.GetComponent<HurtBox>());

            List<HurtBox> hurtList = new List<HurtBox>();
            List<HurtBoxGroup> hurtBoxGroupList = new List<HurtBoxGroup>();
            foreach (Collider collider in hurtBoxColliders)
            {
                HurtBox hurtBox = collider.GetComponentInChildren<HurtBox>();
                // Skips the caster's own hurtboxes.
                if (hurtBox == null || hurtBox.healthComponent == healthComponent)
                {
                    continue;
                }
                // Takes only the first hurtbox seen per HurtBoxGroup, so a multi-hurtbox enemy is
                // queued once. Same-team bodies are excluded.
                if (hurtBoxGroupList.Where(x => x == hurtBox.hurtBoxGroup).Count() <= 0 && hurtBox.teamIndex != teamComponent.teamIndex)
                {
                    hurtBoxGroupList.Add(hurtBox.hurtBoxGroup);
                    hurtList.Add(hurtBox);
                }
            }
            return hurtList;
        }

        private void DamageEnemy(HurtBox hurtBox, float damageMulti, float coeff, bool withForce = false)
        {
            DamageInfo damageInfo = new DamageInfo();
            // Damage scales with the caster's damage stat. For example, a damageStat of 12 gives
            // 72 per strike and 120 for the roar.
            damageInfo.damage = damageStat * damageMulti;
            damageInfo.attacker = gameObject;
            damageInfo.procCoefficient = coeff;
            damageInfo.position = hurtBox.transform.position;
            // Each hit rolls crit independently and carries a one-second stun.
            damageInfo.crit = RollCrit();
            damageInfo.damageType = DamageType.Stun1s;

            if (withForce)
            {
                float force = 500f;
                damageInfo.force = (hurtBox.transform.position - transform.position).normalized * force;
            }

            // Wraps the damage info with the target's health-component object and hands it to the
            // plugin's network damage request.
            CharacterMainPlugin.ServerDamageContainer serverDamageContainer = new CharacterMainPlugin.ServerDamageContainer(damageInfo, hurtBox.healthComponent.gameObject);
            CharacterMainPlugin.NetRequestDoDamage.Invoke(serverDamageContainer, null);

            // The hit effect spawns on the target's collider at the point nearest the caster.
            Vector3 closestPoint = hurtBox.collider.ClosestPoint(transform.position);
            CharacterMainPlugin.SpawnFX(Assets.HitFX, closestPoint, Quaternion.identity, FXDuration / 2); 
        }
        public override void OnExit()
        {
            base.OnExit();
            if (!isAuthority)
            {
                return;
            }
            // Restores gravity, which was turned off in OnEnter for the whole state.
            characterMotor.useGravity = true;

            // unhide ur body 
            m_characterModelSwap.CancelInvoke("AddHideBodyCounter");
            m_characterModelSwap.RemoveHideBodyCounter();

            PlayAnimationNetworked(IdleAnimationStateName, 0.15f, 0);
            // reset position just in case 
            characterMotor.Motor.SetPosition(m_startingPosition, false);
        }

        /// <summary>
        /// Stays at the world origin unless OnEnter ran on authority, and OnExit also only moves
        /// there on authority.
        /// </summary>
        private Vector3 m_startingPosition = Vector3.zero;

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Tells the state machine how strong an interrupt must be to end this state early.
            return InterruptPriority.Vehicle;
        }
    }
}
