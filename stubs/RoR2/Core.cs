// Stand-in for Risk of Rain 2's game code (RoR2 assembly): bodies, stats, buffs, masters, inventories, health and damage.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace RoR2
{
    public enum TeamIndex : sbyte { None = -1, Neutral, Player, Monster, Count }
    public enum ItemIndex { None = -1, JumpBoost }
    public enum BuffIndex { None = -1, DeathMark, HiddenInvincibility = 23 }
    public enum DamageColorIndex : byte { Default }
    [System.Flags] public enum DamageType : uint { Generic = 0, NonLethal = 1, BypassArmor = 2, Stun1s = 4 }

    public class CharacterBody : MonoBehaviour
    {
        public string baseNameToken;
        public Texture portraitIcon;
        public GameObject crosshairPrefab;
        public HullClassification hullClassification;
        public CharacterMaster master;
        public float baseMaxHealth = 100f, levelMaxHealth = 30f;
        public float baseRegen = 1f, levelRegen = 0.2f;
        public float baseArmor, levelArmor;
        public float baseDamage = 12f, levelDamage = 2.4f;
        public float baseAttackSpeed = 1f, levelAttackSpeed;
        public float baseMoveSpeed = 7f, levelMoveSpeed;
        public float baseJumpPower = 15f, levelJumpPower;
        public int baseJumpCount = 1;
        public float baseAcceleration = 80f;
        public float baseCrit = 1f, levelCrit;
        public float sprintingSpeedMultiplier = 1.45f;

        public float level { get; private set; } = 1f;
        public float maxHealth { get; private set; }
        public float regen { get; private set; }
        public float armor { get; private set; }
        public float damage { get; private set; }
        public float attackSpeed { get; private set; }
        public float moveSpeed { get; private set; }
        public float jumpPower { get; private set; }
        public int maxJumpCount { get; private set; }
        public float acceleration { get; private set; }
        public float crit { get; private set; }

        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public Inventory inventory => master ? master.inventory : null;
        public bool shouldAim => m_aimTimer > 0f;

        private bool m_sprinting;
        private float m_aimTimer;
        private readonly Dictionary<BuffIndex, int> m_buffs = new Dictionary<BuffIndex, int>();
        private readonly List<KeyValuePair<BuffIndex, float>> m_timedBuffs = new List<KeyValuePair<BuffIndex, float>>();

        public bool isSprinting
        {
            get { return m_sprinting; }
            set
            {
                if (m_sprinting != value)
                {
                    m_sprinting = value;
                    RecalculateStats();
                }
            }
        }

        private void Start()
        {
            RecalculateStats();
            if (healthComponent)
            {
                healthComponent.health = healthComponent.fullHealth;
            }
        }

        private void FixedUpdate()
        {
            m_aimTimer -= Time.fixedDeltaTime;
            for (int i = m_timedBuffs.Count - 1; i >= 0; i--)
            {
                float left = m_timedBuffs[i].Value - Time.fixedDeltaTime;
                if (left <= 0f)
                {
                    RemoveBuff(m_timedBuffs[i].Key);
                    m_timedBuffs.RemoveAt(i);
                }
                else
                {
                    m_timedBuffs[i] = new KeyValuePair<BuffIndex, float>(m_timedBuffs[i].Key, left);
                }
            }
            if (teamComponent && TeamManager.instance && TeamManager.instance.GetTeamLevel(teamComponent.teamIndex) != level)
            {
                RecalculateStats();
            }
        }

        public void SetAimTimer(float duration)
        {
            m_aimTimer = duration;
        }

        public void AddBuff(BuffIndex buffType)
        {
            m_buffs.TryGetValue(buffType, out int count);
            m_buffs[buffType] = count + 1;
        }

        public void RemoveBuff(BuffIndex buffType)
        {
            if (m_buffs.TryGetValue(buffType, out int count) && count > 0)
            {
                m_buffs[buffType] = count - 1;
            }
        }

        public void AddTimedBuff(BuffIndex buffType, float duration)
        {
            AddBuff(buffType);
            m_timedBuffs.Add(new KeyValuePair<BuffIndex, float>(buffType, duration));
        }

        public IEnumerable<BuffIndex> activeBuffsList => m_buffs.Where(b => b.Value > 0).Select(b => b.Key);

        public int GetBuffCount(BuffIndex buffType)
        {
            m_buffs.TryGetValue(buffType, out int count);
            return count;
        }

        public bool HasBuff(BuffIndex buffType)
        {
            return GetBuffCount(buffType) > 0;
        }

        /// <summary>
        /// Stats here come only from base values, per-level growth and the sprint multiplier; the
        /// game's RecalculateStats also applies items and buffs, so giving an item or a buff
        /// changes none of these values in this stub.
        /// </summary>
        public void RecalculateStats()
        {
            float oldMaxHealth = maxHealth;
            On.RoR2.CharacterBody.Call_RecalculateStats(static self => self.RecalculateStatsBody(), this);
            if (healthComponent)
            {
                if (maxHealth > oldMaxHealth && healthComponent.alive)
                {
                    healthComponent.health += maxHealth - oldMaxHealth;
                }
                healthComponent.health = Mathf.Min(healthComponent.health, healthComponent.fullHealth);
            }
        }

        private void RecalculateStatsBody()
        {
            if (teamComponent && TeamManager.instance)
            {
                level = TeamManager.instance.GetTeamLevel(teamComponent.teamIndex);
            }
            float lv = level - 1f;
            maxHealth = baseMaxHealth + levelMaxHealth * lv;
            regen = baseRegen + levelRegen * lv;
            armor = baseArmor + levelArmor * lv;
            damage = baseDamage + levelDamage * lv;
            attackSpeed = baseAttackSpeed + levelAttackSpeed * lv;
            moveSpeed = (baseMoveSpeed + levelMoveSpeed * lv) * (m_sprinting ? sprintingSpeedMultiplier : 1f);
            jumpPower = baseJumpPower + levelJumpPower * lv;
            maxJumpCount = baseJumpCount;
            acceleration = baseAcceleration;
            crit = baseCrit + levelCrit * lv;
        }

        public void OnSkillActivated(GenericSkill skill)
        {
            On.RoR2.CharacterBody.Call_OnSkillActivated(static (self, s) => { }, this, skill);
        }
    }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex = TeamIndex.Player;
        public Inventory inventory => GetComponent<Inventory>();
        private CharacterBody m_body;

        public CharacterBody GetBody()
        {
            return m_body;
        }

        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            GameObject bodyObject = Object.Instantiate(bodyPrefab, position, rotation);
            m_body = bodyObject.GetComponent<CharacterBody>();
            m_body.master = this;
            TeamComponent team = bodyObject.GetComponent<TeamComponent>();
            if (team)
            {
                team.teamIndex = teamIndex;
            }
            return m_body;
        }
    }

    public class Inventory : MonoBehaviour
    {
        private readonly Dictionary<ItemIndex, int> m_items = new Dictionary<ItemIndex, int>();

        public int GetItemCount(ItemIndex itemIndex)
        {
            m_items.TryGetValue(itemIndex, out int count);
            return count;
        }

        public void GiveItem(ItemIndex itemIndex, int count = 1)
        {
            m_items[itemIndex] = GetItemCount(itemIndex) + count;
        }
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    public class DamageInfo
    {
        public GameObject attacker;
        public float damage;
        public bool crit;
        public Vector3 position;
        public Vector3 force;
        public float procCoefficient = 1f;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health;
        public CharacterBody body => GetComponent<CharacterBody>();
        public float fullHealth => body ? body.maxHealth : 0f;
        /// <summary>
        /// Combined health is plain health in this stub, while in the game it also counts shield
        /// and barrier.
        /// </summary>
        public float combinedHealth => health;
        public bool alive => health > 0f;

        private void FixedUpdate()
        {
            if (alive && body)
            {
                health = Mathf.Min(health + body.regen * Time.fixedDeltaTime, fullHealth);
            }
        }

        public void TakeDamage(DamageInfo damageInfo)
        {
            On.RoR2.HealthComponent.Call_TakeDamage(static (self, d) => self.TakeDamageBody(d), this, damageInfo);
        }

        /// <summary>
        /// Damage here goes only through crit doubling, armor, force, stun, the non-lethal floor
        /// and death; the game's TakeDamage also handles shields, barrier, items and procs, and it
        /// runs only on the server.
        /// </summary>
        private void TakeDamageBody(DamageInfo damageInfo)
        {
            if (!alive || (body && body.HasBuff(BuffIndex.HiddenInvincibility)))
            {
                return;
            }
            float amount = damageInfo.damage;
            if (damageInfo.crit)
            {
                amount *= 2f;
            }
            float armor = body ? body.armor : 0f;
            if ((damageInfo.damageType & DamageType.BypassArmor) == 0)
            {
                amount *= armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor);
            }
            TakeDamageForceBody(damageInfo.force, false, false);
            SetStateOnHurt setStateOnHurt = GetComponent<SetStateOnHurt>();
            if (setStateOnHurt && (damageInfo.damageType & DamageType.Stun1s) != 0)
            {
                setStateOnHurt.SetStun(1f);
            }
            health -= amount;
            if ((damageInfo.damageType & DamageType.NonLethal) != 0)
            {
                health = Mathf.Max(health, 1f);
            }
            if (health <= 0f)
            {
                health = 0f;
                CharacterDeathBehavior death = GetComponent<CharacterDeathBehavior>();
                if (death)
                {
                    death.OnDeath();
                }
            }
        }

        public void TakeDamageForce(DamageInfo damageInfo, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            On.RoR2.HealthComponent.Call_TakeDamageForce_DamageInfo_bool_bool(static (self, d, a, c) => self.TakeDamageForceBody(d.force, a, c), this, damageInfo, alwaysApply, disableAirControlUntilCollision);
        }

        public void TakeDamageForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            On.RoR2.HealthComponent.Call_TakeDamageForce_Vector3_bool_bool(static (self, f, a, c) => self.TakeDamageForceBody(f, a, c), this, force, alwaysApply, disableAirControlUntilCollision);
        }

        private void TakeDamageForceBody(Vector3 force, bool alwaysApply, bool disableAirControlUntilCollision)
        {
            CharacterMotor motor = body ? body.characterMotor : null;
            if (motor && force.sqrMagnitude > 0f)
            {
                motor.ApplyForce(force, alwaysApply, disableAirControlUntilCollision);
            }
        }
    }

    public class CharacterDeathBehavior : MonoBehaviour
    {
        public EntityStateMachine deathStateMachine;
        public EntityStates.SerializableEntityStateType deathState;

        public void OnDeath()
        {
            On.RoR2.CharacterDeathBehavior.Call_OnDeath(static self => self.OnDeathBody(), this);
        }

        private void OnDeathBody()
        {
            EntityStates.EntityState state = EntityStates.EntityState.Instantiate(deathState);
            if (deathStateMachine && state != null)
            {
                deathStateMachine.SetNextState(state);
            }
            CharacterMotor motor = GetComponent<CharacterMotor>();
            if (motor)
            {
                motor.moveDirection = Vector3.zero;
            }
            // A dead body's hurt boxes take no more hits.
            foreach (HurtBox hurtBox in GetComponentsInChildren<HurtBox>())
            {
                hurtBox.collider.enabled = false;
            }
        }
    }

    public class SetStateOnHurt : MonoBehaviour
    {
        public EntityStateMachine targetStateMachine;

        public void SetStun(float duration)
        {
            if (targetStateMachine)
            {
                targetStateMachine.SetInterruptState(new EntityStates.StunState { stunDuration = duration }, EntityStates.InterruptPriority.Pain);
            }
        }
    }

    public class CharacterModel : MonoBehaviour
    {
        public ItemDisplayRuleSet itemDisplayRuleSet;
    }

    public class ItemDisplayRuleSet : ScriptableObject { }

    public class SfxLocator : MonoBehaviour
    {
        public string deathSound = "";
    }

    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
        public HurtBoxGroup hurtBoxGroup;
        public Collider collider => GetComponent<Collider>();
        public TeamIndex teamIndex => healthComponent && healthComponent.body && healthComponent.body.teamComponent ? healthComponent.body.teamComponent.teamIndex : TeamIndex.None;
    }

    public class DotController : MonoBehaviour { }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes;
        public HurtBox mainHurtBox;
    }
}
