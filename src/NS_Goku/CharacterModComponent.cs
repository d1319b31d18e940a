/*
 * Serves as the base for the character's networked handlers. On Awake it caches the body, motor,
 * input, model-swap, state-machine and direction components found in its children. It also looks
 * up the NetworkUser whose netId matches this object's NetworkIdentity. Per-frame work in derived
 * classes runs through InternalUpdate, which Update calls only after Init has set the init flag.
 * Shared helpers read the entity state machine's current state to test for stun or the
 * transformation cutscene, and to enter a stun.
 */
using System.Linq;
using UnityEngine;
using R2API;
using RoR2;
using UnityEngine.Networking;

namespace NS_Goku
{
    public class CharacterModComponent : NetworkComponent
    {
        private CharacterBody m_characterBody;
        private CharacterMotor m_characterMotor;
        private InputBankTest m_inputBank;
        private CharacterModelSwap m_characterModelSwap;
        private EntityStateMachine m_entityStateMachine;
        private CharacterDirection m_characterDirection;
        private bool m_init;



        protected NetworkIdentity m_networkIdentity;

        protected NetworkUser m_networkUser;

        public CharacterBody GetCharacterBody()
        {
            return m_characterBody;
        }

        public CharacterMotor GetCharacterMotor()
        {
            return m_characterMotor;
        }

        public InputBankTest GetInputBank()
        {
            return m_inputBank;
        }

        public CharacterModelSwap GetCharacterModelSwap()
        {
            return m_characterModelSwap;
        }

        public EntityStateMachine GetEntityStateMachine()
        {
            return m_entityStateMachine;
        }

        public CharacterDirection GetCharacterDirection()
        {
            return m_characterDirection;
        }

        public bool IsInit()
        {
            return m_init;
        }
        public virtual void Init()
        {
            m_init = true;
        }
        /// <summary>
        /// Derived classes that override Awake must call base.Awake, or every cached getter returns
        /// null.
        /// </summary>
        protected virtual void Awake()
        {
            Inititialise();
        }


        private void Inititialise()
        {
            // GetComponentInChildren also searches this object itself, so components on the same
            // GameObject are found.
            m_characterBody = GetComponentInChildren<CharacterBody>();
            m_characterMotor = GetComponentInChildren<CharacterMotor>();
            m_inputBank = GetComponentInChildren<InputBankTest>();
            m_characterModelSwap = GetComponentInChildren<CharacterModelSwap>();
            m_entityStateMachine = GetComponentInChildren<EntityStateMachine>();
            m_characterDirection = GetComponentInChildren<CharacterDirection>();


            m_networkIdentity = GetComponent<NetworkIdentity>();
            // FirstOrDefault leaves the user null when no NetworkUser shares this netId.
            m_networkUser = NetworkUser.readOnlyInstancesList.Where(x => x.netId == m_networkIdentity.netId).FirstOrDefault();
        }

        private void Update()
        {
            // InternalUpdate is held back until Init has run, so derived per-frame logic never
            // runs before its own setup.
            if (IsInit())
                InternalUpdate();
        }
        protected virtual void InternalUpdate()
        {
            // Virtual Function to be overwritten by Derived objects
        }

        public bool CanBeStunned()
        {
            // Stunning is blocked only when the current state is a CharacterModSkillState that
            // sets m_canBeStunned to false; any other state allows it.
            if (GetEntityStateMachine().state is CharacterModSkillState && !(GetEntityStateMachine().state as CharacterModSkillState).m_canBeStunned)
                return false;
            return true;
        }


        public void StunSelf(float duration)
        {
            BetterStunState myStunState = EntityStates.EntityState.Instantiate(new EntityStates.SerializableEntityStateType(typeof(BetterStunState))) as BetterStunState;

            // The duration must be set before SetState so the state reads the correct value when
            // it starts.
            myStunState.stunDuration = duration;
            GetEntityStateMachine().SetState(myStunState);
        }

        public bool IsStunned()
        {
            return (GetEntityStateMachine().state is BetterStunState);
        }

        public bool IsInTransformingCutscene()
        {
            return (GetEntityStateMachine().state is TransformationCutsceneState);
        }
    }
}
