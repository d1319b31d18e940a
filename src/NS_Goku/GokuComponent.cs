/*
 * Per-character behaviour that caches the body, model swap and entity state machine found in its
 * children when Awake runs. It also looks up the NetworkUser whose netId matches this object's
 * NetworkIdentity. Per-frame work in InternalUpdate runs only after Init has been called, so a
 * subclass must call Init before it gets updates. StunSelf and IsStunned both work through the
 * cached state machine: one pushes a BetterStunState and the other checks for one.
 */
using System.Linq;
using RoR2;
using UnityEngine.Networking;

namespace NS_Goku
{
    public class GokuComponent : NetworkComponent
    {
        private RoR2.CharacterBody m_characterBody;
        private CharacterModelSwap m_characterModelSwap;

        public CharacterBody GetCharacterBody()
        {
            return m_characterBody;
        }

        public CharacterModelSwap GetCharacterModelSwap()
        {
            return m_characterModelSwap;
        }

        private RoR2.EntityStateMachine m_entityStateMachine;

        public RoR2.EntityStateMachine GetEntityStateMachine()
        {
            return m_entityStateMachine;
        }

        /// <summary>
        /// Stays false until Init runs, and Update skips InternalUpdate while it is false.
        /// </summary>
        private bool m_init = false;

        public bool IsInit()
        {
            return m_init;
        }


        public virtual void Init()
        {
            m_init = true;
        }

        protected virtual void Awake()
        {
            InititialiseGokuComponent();
        }

        protected virtual void OnEnable()
        {

        }

        protected NetworkIdentity m_networkIdentity;
        protected NetworkUser m_networkUser;

        void InititialiseGokuComponent()
        {
            m_characterBody = GetComponentInChildren<CharacterBody>();
            m_characterModelSwap = GetComponentInChildren<CharacterModelSwap>();
            m_entityStateMachine = GetComponentInChildren<EntityStateMachine>();

            m_networkIdentity = GetComponent<NetworkIdentity>();
            // FirstOrDefault leaves m_networkUser null when no NetworkUser shares this object's
            // netId.
            m_networkUser = NetworkUser.readOnlyInstancesList.Where(x => x.netId == m_networkIdentity.netId).FirstOrDefault();
        }

        private void Update()
        {
            if (IsInit())
            {
                InternalUpdate();
            }
        }

        protected virtual void InternalUpdate()
        {


        }

        public void StunSelf(float duration)
        {
            // The duration is set on the new instance before SetState, so the state already
            // carries it when it is entered.
            BetterStunState state = EntityStates.EntityState.Instantiate(new EntityStates.SerializableEntityStateType(typeof(BetterStunState))) as BetterStunState;
            state.stunDuration = duration;
            GetEntityStateMachine().SetState(state);
        }

        public bool IsStunned()
        {
            return this.GetEntityStateMachine().state is BetterStunState;
        }
    }

}
