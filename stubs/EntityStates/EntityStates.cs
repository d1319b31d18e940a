// Stand-in for Risk of Rain 2's entity states (EntityStates namespace of the RoR2 assembly): the states an EntityStateMachine runs.
using System;
using RoR2;
using UnityEngine;
namespace EntityStates
{
    /// <summary>
    /// The game's InterruptPriority also has members that this stub lacks, among them Stun and
    /// Death. States that return those cannot be written against this enum.
    /// </summary>
    public enum InterruptPriority { Any, Skill, Pain, Frozen, Vehicle }

    public struct SerializableEntityStateType
    {
        private string _typeName;
        private Type m_stateType;

        public SerializableEntityStateType(Type stateType)
        {
            _typeName = stateType?.AssemblyQualifiedName ?? "";
            m_stateType = stateType;
        }

        public Type stateType => m_stateType ?? (string.IsNullOrEmpty(_typeName) ? null : Type.GetType(_typeName));
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge { get; protected set; }
        public float age { get; protected set; }

        protected GameObject gameObject => outer.gameObject;
        protected Transform transform => outer.transform;
        protected bool isAuthority => !outer.networker || outer.networker.hasAuthority;
        protected CharacterBody characterBody => outer.commonComponents.characterBody;
        protected CharacterMotor characterMotor => outer.commonComponents.characterMotor;
        protected CharacterDirection characterDirection => outer.commonComponents.characterDirection;
        protected InputBankTest inputBank => outer.commonComponents.inputBank;
        protected SkillLocator skillLocator => outer.commonComponents.skillLocator;
        protected HealthComponent healthComponent => outer.commonComponents.healthComponent;
        protected TeamComponent teamComponent => outer.commonComponents.teamComponent;
        protected CameraTargetParams cameraTargetParams => outer.commonComponents.cameraTargetParams;

        public static EntityState Instantiate(SerializableEntityStateType serializableStateType)
        {
            Type type = serializableStateType.stateType;
            return type == null ? null : (EntityState)Activator.CreateInstance(type);
        }

        public virtual void OnEnter() { }
        public virtual void OnExit() { }

        public virtual void Update()
        {
            age += Time.deltaTime;
        }

        public virtual void FixedUpdate()
        {
            fixedAge += Time.fixedDeltaTime;
        }

        public virtual InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Any; }

        protected T GetComponent<T>() where T : Component
        {
            return outer.GetComponent<T>();
        }

        protected static void Destroy(UnityEngine.Object obj)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    public class BaseState : EntityState
    {
        protected float damageStat, attackSpeedStat, moveSpeedStat, critStat;
        protected bool isGrounded => characterMotor && characterMotor.isGrounded;

        public override void OnEnter()
        {
            base.OnEnter();
            if (characterBody)
            {
                damageStat = characterBody.damage;
                attackSpeedStat = characterBody.attackSpeed;
                moveSpeedStat = characterBody.moveSpeed;
                critStat = characterBody.crit;
            }
        }

        protected Ray GetAimRay()
        {
            return inputBank ? inputBank.GetAimRay() : new Ray(transform.position, transform.forward);
        }

        protected void StartAimMode(float duration = 2f, bool snap = false)
        {
            Ray aimRay = GetAimRay();
            if (characterDirection && aimRay.direction.sqrMagnitude > 0f)
            {
                if (snap)
                {
                    characterDirection.forward = aimRay.direction;
                }
                characterDirection.moveVector = aimRay.direction;
            }
            if (characterBody)
            {
                characterBody.SetAimTimer(duration);
            }
        }

        protected bool RollCrit()
        {
            return characterBody && Util.CheckRoll(critStat, characterBody.master);
        }
    }

    public class BaseSkillState : BaseState
    {
        public GenericSkill activatorSkillSlot;
    }

    public class GenericCharacterMain : BaseState
    {
        private bool jumpInputReceived;
        private bool sprintInputReceived;
        private Vector3 moveVector;
        private Vector3 aimDirection;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            GatherInputs();
            HandleMovements();
            PerformInputs();
        }

        private void GatherInputs()
        {
            if (inputBank)
            {
                moveVector = inputBank.moveVector;
                aimDirection = inputBank.aimDirection;
                jumpInputReceived |= inputBank.jump.justPressed;
                sprintInputReceived |= inputBank.sprint.down;
            }
        }

        private void HandleMovements()
        {
            if (characterMotor)
            {
                characterMotor.moveDirection = moveVector;
            }
            if (characterDirection)
            {
                characterDirection.moveVector = characterBody && characterBody.shouldAim ? aimDirection : moveVector;
            }
            if (isAuthority)
            {
                ProcessJump();
                if (characterBody)
                {
                    characterBody.isSprinting = sprintInputReceived && moveVector.magnitude > 0.5f;
                }
            }
        }

        protected virtual void PerformInputs()
        {
            On.EntityStates.GenericCharacterMain.Call_PerformInputs(static self => self.PerformInputsBody(), this);
        }

        private void PerformInputsBody()
        {
            if (!isAuthority)
            {
                return;
            }
            if (skillLocator && inputBank)
            {
                HandleSkill(skillLocator.primary, inputBank.skill1);
                HandleSkill(skillLocator.secondary, inputBank.skill2);
                HandleSkill(skillLocator.utility, inputBank.skill3);
                HandleSkill(skillLocator.special, inputBank.skill4);
            }
            jumpInputReceived = false;
            sprintInputReceived = false;
        }

        private static void HandleSkill(GenericSkill skillSlot, InputBankTest.ButtonState button)
        {
            if (skillSlot && (skillSlot.mustKeyPress ? button.justPressed : button.down))
            {
                skillSlot.ExecuteIfReady();
            }
        }

        protected virtual void ProcessJump()
        {
            On.EntityStates.GenericCharacterMain.Call_ProcessJump(static self => self.ProcessJumpBody(), this);
        }

        private void ProcessJumpBody()
        {
            if (characterMotor && characterBody && jumpInputReceived && characterMotor.jumpCount < characterBody.maxJumpCount)
            {
                Vector3 horizontal = new Vector3(characterMotor.moveDirection.x, 0f, characterMotor.moveDirection.z).normalized;
                characterMotor.velocity = horizontal * characterBody.moveSpeed;
                characterMotor.velocity.y = characterBody.jumpPower;
                if (characterMotor.Motor)
                {
                    characterMotor.Motor.ForceUnground();
                }
                characterMotor.jumpCount++;
            }
        }
    }

    public class StunState : BaseState
    {
        public float stunDuration = 0.35f;

        public override void OnEnter()
        {
            base.OnEnter();
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= stunDuration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Frozen;
        }
    }
}
