/*
 * Handles the jump button for flight and hover. Holding jump for 0.4 seconds enters FlightState
 * when the character is in its plain main state, not stunned or in the cutscene, and off cooldown.
 * Releasing jump returns to the main state. Separately, skill states that allow hover let a
 * falling, airborne character hold jump to stop descending while draining ki from the KiHandler. A
 * hover effect follows the character and is removed a short time after hovering stops.
 */
using UnityEngine;
using UnityEngine.Networking;


namespace NS_Goku
{
    public class FlightHandler : CharacterModComponent
    {
        private KiHandler m_kiHandler;

        // HoverFX
        private GameObject m_currentHoverFX;


        private const float m_pressTimeMax = 0.4f;
        /// <summary>
        /// Seconds jump has been held, clamped to 0.4 and reset to 0 whenever jump is up.
        /// </summary>
        private float m_pressTimer;

        // Base Flight State stuff
        private bool m_FlightModeActive;

        private const float m_cooldownMax = 5f;
        /// <summary>
        /// Counts down to exactly 0 through the clamp, which lets CooldownComplete use an equality
        /// test.
        /// </summary>
        private float m_cooldown;

        protected void Awake()
        {
            base.Awake();
        }

        private void OnDestroy()
        {

        }

        public override void Init()
        {
            base.Init();
            if (m_kiHandler == null)
            {
                // The KiHandler is fetched once; without it hovering never happens.
                m_kiHandler = GetComponent<KiHandler>();
            }
        }

        protected override void InternalUpdate()
        {
            if (!IsAuthority())
                return;

            bool heldDownLongEnough = false;

            if (GetInputBank().jump.down)
            {
                m_pressTimer += Time.deltaTime;
                m_pressTimer = Mathf.Clamp(m_pressTimer, 0, m_pressTimeMax);

                if (m_pressTimer >= m_pressTimeMax)
                    heldDownLongEnough = true;
            }
            else
            {
                m_pressTimer = 0;
            }

            if (heldDownLongEnough)
            {
                if (CanStartFlight())
                {
                    StartFlight();
                    // Resetting the timer means a new 0.4-second hold is needed before another
                    // flight start is considered.
                    m_pressTimer = 0;
                }
            }
            else
            {
                // This runs on every frame jump is up, but EndFlight changes state only when in
                // FlightState, and it applies no cooldown here.
                if (!GetInputBank().jump.down)
                    EndFlight();
            }


            if (m_cooldown > 0)
            {
                m_cooldown -= Time.deltaTime;
                m_cooldown = Mathf.Clamp(m_cooldown, 0, m_cooldownMax);
            }

            bool canHover = false;
            if (GetEntityStateMachine().state is CharacterModSkillState && (GetEntityStateMachine().state as CharacterModSkillState).m_allowHover)
            {
                canHover = true;
            }
            AttemptHover(canHover);
        }

        private bool CooldownComplete()
        {
            return m_cooldown == 0;
        }

        public void EndFlight(bool withCooldown = false)
        {
            if (IsInFlightState())
                GetEntityStateMachine().SetNextStateToMain();
            m_FlightModeActive = false;
            if (withCooldown)
                m_cooldown = m_cooldownMax;
        }

        private void StartFlight()
        {
            CharacterMainPlugin.DebugLog("Flight Handler: StartFlight()");
            m_FlightModeActive = true;

            FlightState myState = EntityStates.EntityState.Instantiate(new EntityStates.SerializableEntityStateType(typeof(FlightState))) as FlightState;
            // The state receives this handler before it is set, so it can call back into the
            // handler, for example to end flight.
            myState.m_flightHandler = this;
            GetEntityStateMachine().SetState(myState);
        }

        public bool IsInFlightState()
        {
            return (GetEntityStateMachine().state.GetType() == typeof(FlightState));
        }

        public bool CanStartFlight()
        {
            // The state type must be exactly CharacterMainState, so skill states and derived
            // states block flight.
            return !IsStunned() && !IsInTransformingCutscene() && CooldownComplete() && !IsInFlightState() && GetEntityStateMachine().state.GetType() == typeof(CharacterMainState);
        }


        protected void AttemptHover(bool allowHover)
        {
            bool isHovering = false;
            if (!IsStunned() && !IsInTransformingCutscene() && allowHover)
            {
                if (GetInputBank().jump.down)
                {
                    if (m_kiHandler != null)
                    {
                        
                        // Drain per second is a fixed fraction of maximum ki, so it grows as
                        // maximum ki rises.
                        float hoverKiDrainRate = m_kiHandler.GetMaxKi() * FlightState.m_flightKiDrainRatePercent;
                        if (m_kiHandler.GetCurrentKi() > 0)
                        {
                            // Hovering only stops a fall: it needs the character airborne and
                            // moving downward, so rising or landing costs no ki.
                            if (!GetCharacterMotor().isGrounded &&  GetCharacterMotor().velocity.y < 0)
                            {
                                m_kiHandler.AddCurrentKi(-hoverKiDrainRate * Time.deltaTime);

                                // Ki is drained before the check, so a frame that empties ki still
                                // costs ki but does not hold the character up.
                                if (m_kiHandler.GetCurrentKi() > 0)
                                {
                                    GetCharacterMotor().velocity.y = 0;
                                    isHovering = true;
                                }
                            }
                        }
                    }
                }
            }

            if (isHovering)
            {  
                // Cancelling the pending removal keeps the existing effect when hover resumes
                // within 0.1 seconds, avoiding a flicker.
                if (IsInvoking("DestroyHoverFX"))
                    CancelInvoke("DestroyHoverFX");

                if (m_currentHoverFX == null)
                {
                    m_currentHoverFX = CharacterMainPlugin.SpawnFX(Assets.Hover_FX, Vector3.zero, Quaternion.identity, -1);
                    if (m_currentHoverFX != null)
                    {
                        m_currentHoverFX.transform.SetParent(transform);
                        m_currentHoverFX.transform.position = Vector3.zero;
                        m_currentHoverFX.transform.localPosition = Vector3.zero;
                    }
                }
            }
            else if (m_currentHoverFX != null && !IsInvoking("DestroyHoverFX"))
            {
                // Removal is delayed by 0.1 seconds and scheduled only once while pending.
                Invoke("DestroyHoverFX", 0.1f);
            }
        }

        private void DestroyHoverFX()
        {
            Destroy(m_currentHoverFX);
            m_currentHoverFX = null;
        }

        public void OnGUI()
        {
            if (!IsAuthority())
                return;
        }
    }
}
