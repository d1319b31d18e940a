// Stand-in for Risk of Rain 2's game code (RoR2 assembly): bodies, health, skills, entity states, team and run.
using UnityEngine;
namespace RoR2
{
    public class CharacterBody : MonoBehaviour { }
    public class HealthComponent : MonoBehaviour { }
    public class CharacterMotor : MonoBehaviour { }
    public class CharacterDirection : MonoBehaviour { }
    public class InputBankTest : MonoBehaviour { }
    public class HurtBox : MonoBehaviour { }
    public class HurtBoxGroup : MonoBehaviour { }
    public class EntityStateMachine : MonoBehaviour { }
    public class SkillLocator : MonoBehaviour { }
    public class GenericSkill : MonoBehaviour { }
    public class CharacterDeathBehavior : MonoBehaviour { }
    public class Run : UnityEngine.Networking.NetworkBehaviour { }
    public class DamageInfo { }
    public class DotController : MonoBehaviour { }
    public enum BuffIndex { None = -1 }
    [System.Flags] public enum DamageType : uint { Generic = 0 }
}
namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public class BaseSkillInstanceData { }
        public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) { return null; }
        public virtual bool CanExecute(GenericSkill skillSlot) { return true; }
        public virtual bool IsReady(GenericSkill skillSlot) { return true; }
        public virtual void OnExecute(GenericSkill skillSlot) { }
    }
    public class SkillFamily : ScriptableObject { }
}
