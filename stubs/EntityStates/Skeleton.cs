// Stand-in for Risk of Rain 2's entity states (EntityStates namespace of the RoR2 assembly).
namespace EntityStates
{
    public class EntityState
    {
        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void Update() { }
        public virtual void FixedUpdate() { }
        public virtual InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Any; }
    }
    public class BaseState : EntityState { }
    public class BaseSkillState : BaseState { }
    public class GenericCharacterMain : BaseState { }
    public class StunState : BaseState { }
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }
}
