// Stand-in for Risk of Rain 2's game code (RoR2 assembly): skills, skill definitions and families, entity state machines.
using EntityStates;
using RoR2.Skills;
using UnityEngine;
namespace RoR2
{
    public class SkillLocator : MonoBehaviour
    {
        [System.Serializable]
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken;
            public string skillDescriptionToken;
            public Sprite icon;
        }

        public GenericSkill primary, secondary, utility, special;
        public PassiveSkill passiveSkill;

        public GenericSkill FindSkill(string skillName)
        {
            foreach (GenericSkill skill in GetComponents<GenericSkill>())
            {
                if (skill.skillName == skillName)
                {
                    return skill;
                }
            }
            return null;
        }

        public GenericSkill FindSkillByFamilyName(string skillFamilyName)
        {
            foreach (GenericSkill skill in GetComponents<GenericSkill>())
            {
                if (skill.skillFamily && skill.skillFamily.name == skillFamilyName)
                {
                    return skill;
                }
            }
            return null;
        }
    }

    public class GenericSkill : MonoBehaviour
    {
        public string skillName;
        public float cooldownScale = 1f;
        public int stock;
        public float rechargeStopwatch;
        private SkillFamily _skillFamily;
        public SkillFamily skillFamily => _skillFamily;
        public SkillDef skillDef { get; private set; }
        public SkillDef baseSkill { get; private set; }
        public SkillDef.BaseSkillInstanceData skillInstanceData;
        public EntityStateMachine stateMachine;
        public CharacterBody characterBody => GetComponent<CharacterBody>();
        public int maxStock => skillDef ? skillDef.baseMaxStock : 1;
        public bool mustKeyPress => skillDef && skillDef.mustKeyPress;
        /// <summary>
        /// In this stub the interval is only the base interval times cooldownScale; in the game it
        /// also subtracts flat cooldown reduction and is held to at least 0.5 seconds, unless the
        /// base interval is itself shorter.
        /// </summary>
        public float finalRechargeInterval => skillDef ? skillDef.baseRechargeInterval * cooldownScale : 0f;

        private void Awake()
        {
            if (skillFamily)
            {
                SetBaseSkill(skillFamily.defaultSkillDef);
            }
        }

        private void FixedUpdate()
        {
            if (skillDef)
            {
                skillDef.OnFixedUpdate(this);
            }
        }

        public void SetBaseSkill(SkillDef newSkillDef)
        {
            baseSkill = newSkillDef;
            SetSkillInternal(newSkillDef);
        }

        private void SetSkillInternal(SkillDef newSkillDef)
        {
            skillDef = newSkillDef;
            stateMachine = newSkillDef ? EntityStateMachine.FindByCustomName(gameObject, newSkillDef.activationStateMachineName) : null;
            skillInstanceData = newSkillDef ? newSkillDef.OnAssigned(this) : null;
            stock = maxStock;
            rechargeStopwatch = 0f;
        }

        /// <summary>
        /// This stub advances the stopwatch whenever stock is short of the maximum; in the game, a
        /// SkillDef with beginSkillCooldownOnSkillEnd keeps the stopwatch still while the slot's
        /// state machine is in that skill's activation state.
        /// </summary>
        public void RunRecharge(float dt)
        {
            if (stock >= maxStock)
            {
                return;
            }
            rechargeStopwatch += dt;
            if (rechargeStopwatch >= finalRechargeInterval)
            {
                rechargeStopwatch -= finalRechargeInterval;
                stock = Mathf.Min(stock + (skillDef ? skillDef.rechargeStock : 1), maxStock);
            }
        }

        public bool ExecuteIfReady()
        {
            if (skillDef && skillDef.CanExecute(this))
            {
                skillDef.OnExecute(this);
                return true;
            }
            return false;
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public struct CommonComponentCache
        {
            public CharacterBody characterBody;
            public CharacterMotor characterMotor;
            public CharacterDirection characterDirection;
            public InputBankTest inputBank;
            public SkillLocator skillLocator;
            public HealthComponent healthComponent;
            public TeamComponent teamComponent;
            public CameraTargetParams cameraTargetParams;

            public CommonComponentCache(GameObject gameObject)
            {
                characterBody = gameObject.GetComponent<CharacterBody>();
                characterMotor = gameObject.GetComponent<CharacterMotor>();
                characterDirection = gameObject.GetComponent<CharacterDirection>();
                inputBank = gameObject.GetComponent<InputBankTest>();
                skillLocator = gameObject.GetComponent<SkillLocator>();
                healthComponent = gameObject.GetComponent<HealthComponent>();
                teamComponent = gameObject.GetComponent<TeamComponent>();
                cameraTargetParams = gameObject.GetComponent<CameraTargetParams>();
            }
        }

        public string customName;
        public SerializableEntityStateType initialStateType;
        public SerializableEntityStateType mainStateType;
        /// <summary>
        /// Here a new cache is built with GetComponent on every read; the game fills it once in
        /// Awake, so components added later show up in this stub but not in the game's cache.
        /// </summary>
        public CommonComponentCache commonComponents => new CommonComponentCache(gameObject);
        public EntityState state { get; private set; }
        private EntityState m_nextState;
        public NetworkStateMachine networker => GetComponent<NetworkStateMachine>();

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            foreach (EntityStateMachine machine in gameObject.GetComponents<EntityStateMachine>())
            {
                if (machine.customName == customName)
                {
                    return machine;
                }
            }
            return null;
        }

        private void Start()
        {
            if (state == null)
            {
                EntityState initial = EntityState.Instantiate(initialStateType) ?? EntityState.Instantiate(mainStateType);
                if (initial != null)
                {
                    SetState(initial);
                }
            }
        }

        private void FixedUpdate()
        {
            if (m_nextState != null)
            {
                SetState(m_nextState);
            }
            if (state != null)
            {
                state.FixedUpdate();
            }
        }

        private void Update()
        {
            if (state != null)
            {
                state.Update();
            }
        }

        public void SetState(EntityState newState)
        {
            m_nextState = null;
            newState.outer = this;
            if (state != null)
            {
                state.OnExit();
            }
            state = newState;
            state.OnEnter();
        }

        public void SetNextState(EntityState newNextState)
        {
            newNextState.outer = this;
            m_nextState = newNextState;
        }

        public void SetNextStateToMain()
        {
            SetNextState(EntityState.Instantiate(mainStateType));
        }

        public bool CanInterruptState(InterruptPriority interruptPriority)
        {
            EntityState current = m_nextState ?? state;
            return current == null || current.GetMinimumInterruptPriority() <= interruptPriority;
        }

        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            if (CanInterruptState(interruptPriority))
            {
                SetNextState(newNextState);
                return true;
            }
            return false;
        }

        public bool HasPendingState()
        {
            return m_nextState != null;
        }
    }

    public class NetworkStateMachine : UnityEngine.Networking.NetworkBehaviour
    {
    }
}
namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public class BaseSkillInstanceData { }

        public SerializableEntityStateType activationState;
        public string activationStateMachineName = "Weapon";
        public InterruptPriority interruptPriority = InterruptPriority.Skill;
        public float baseRechargeInterval = 1f;
        public int baseMaxStock = 1;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;
        public bool isBullets;
        public bool beginSkillCooldownOnSkillEnd;
        public bool isCombatSkill = true;
        public bool noSprint = true;
        public bool canceledFromSprinting;
        public bool mustKeyPress;
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public Sprite icon;

        public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) { return null; }

        public virtual bool IsReady(GenericSkill skillSlot)
        {
            return skillSlot.stock >= requiredStock;
        }

        public virtual bool CanExecute(GenericSkill skillSlot)
        {
            return IsReady(skillSlot) && skillSlot.stateMachine && !skillSlot.stateMachine.HasPendingState() && skillSlot.stateMachine.CanInterruptState(interruptPriority);
        }

        public virtual void OnExecute(GenericSkill skillSlot)
        {
            EntityState state = EntityState.Instantiate(activationState);
            if (state is BaseSkillState skillState)
            {
                skillState.activatorSkillSlot = skillSlot;
            }
            if (state != null)
            {
                skillSlot.stateMachine.SetInterruptState(state, interruptPriority);
            }
            if (noSprint && skillSlot.characterBody)
            {
                skillSlot.characterBody.isSprinting = false;
            }
            skillSlot.stock -= stockToConsume;
            if (skillSlot.characterBody)
            {
                skillSlot.characterBody.OnSkillActivated(skillSlot);
            }
        }

        public virtual void OnFixedUpdate(GenericSkill skillSlot)
        {
            skillSlot.RunRecharge(Time.fixedDeltaTime);
        }
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
            public string unlockableName;
            public ViewablesCatalog.Node viewableNode;
        }

        public Variant[] variants = new Variant[0];
        public uint defaultVariantIndex;
        public SkillDef defaultSkillDef => defaultVariantIndex < variants.Length ? variants[defaultVariantIndex].skillDef : null;
    }
}
