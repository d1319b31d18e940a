/*
 * Authority-side flight state: on entry it turns off gravity and creates a hidden trail effect.
 * Each fixed tick it turns move input plus aim pitch into a clamped velocity, tilts the model's
 * hips, picks forward, halt or idle animations with looping sounds, and toggles a boost with the
 * sprint key. Every tick also drains ki in proportion to max ki, more while boosting, and hands
 * control to the flight handler once ki is exactly zero. OnExit restores gravity and the idle
 * animation and releases the sounds and the effect; non-authority instances run only the base
 * logic.
 */
using EntityStates;
using RoR2;
using UnityEngine;

namespace NS_Goku
{
    internal class FlightState : CharacterModSkillState
    {
        /// <summary>
        /// Fraction of max ki drained per second; boosting multiplies the drain by 2.5.
        /// </summary>
        public static float m_flightKiDrainRatePercent = KingUtil.PercentToMult(4);
        string m_flightIdle_animStateName = "Flight_Idle";
        string m_flightForward_animStateName = "Flight_Forward";
        string m_flightHalt_animStateName = "Flight_Halt";

        KiHandler m_kiHandler;
        public FlightHandler m_flightHandler;
        GameObject m_currentFlightFX;

        /// <summary>
        /// Sound handles where zero means nothing is playing, which is how the loops avoid starting
        /// twice.
        /// </summary>
        uint m_currentFlightSound;
        uint m_currentFlightBoostSound;
        bool m_isBoosting;

        public override void OnEnter()
        {
            base.OnEnter();
            if (!base.isAuthority)
            {
                return;
            }
            base.characterMotor.useGravity = false;
            m_kiHandler = GetComponent<KiHandler>();
            // Spawned at the origin and hidden; FixedUpdate moves it in front of the character and
            // OnBoostChanged shows it only while boosting.
            m_currentFlightFX = CharacterMainPlugin.SpawnFX(Assets.FlightFX, Vector3.zero, Quaternion.identity, -1.0f);
            if (m_currentFlightFX != null)
            {
                m_currentFlightFX.SetActive(false);
            }
            PlayAnimationNetworked(m_flightIdle_animStateName, 0.25f);
            CharacterMainPlugin.PlaySoundEvent(base.gameObject, Sounds.flight_halt, 100);
            characterBody.isSprinting = false;
            CharacterMainPlugin.DebugLog("Flight Entered");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (!this.isAuthority)
            {
                return;
            }

            Vector3 flightDirection = inputBank.moveVector;
            float flightSpeed = this.characterBody.moveSpeed * 1.5f;
            bool hasDashed = false;
            bool isMoving = false;
            // Backward means horizontal aim and move input point apart (dot below -0.1); the
            // flattened aim vector is not normalized, so steep pitch shrinks the dot.
            bool movingBackward = Vector3.Dot(GetAimRayDirectionXZ(), inputBank.moveVector) < -0.1f;

            // Cleared so the base movement helpers see no jump or sprint while flying.
            this.jumpInputReceived = false;
            this.sprintInputReceived = false;

            // When this reports true, the rest of the tick, including the ki drain, is skipped.
            if (CharacterMainPlugin.MainStatePerformInputs_Hack(inputBank, skillLocator, outer, base.isAuthority)) return;

            base.characterMotor.Motor.ForceUnground();

            // Vertical motion follows aim pitch only while there is move input, inverted when
            // moving backward so pulling back while looking up descends; with no input the
            // velocity becomes zero and the character hovers.
            if (flightDirection != Vector3.zero)
            {
                flightDirection += new Vector3(0, GetAimRayDirection().y * (movingBackward ? -1.0f : 1.0f), 0);
            }

            Vector3 targetVelocity = flightDirection * flightSpeed;

            if (base.inputBank.sprint.justPressed)
            {
                hasDashed = true;
            }

            if (IsBoosting())
            {
                targetVelocity.x *= 2;
                targetVelocity.z *= 2;
            }

            // Vertical speed is always doubled, while boost doubles only the horizontal part.
            // Example: moveSpeed 7 gives 10.5; input (1,0,0) with aim y 0.5 yields (10.5, 10.5,
            // 0), and boosting gives (21, 10.5, 0), magnitude about 23.5, well under the clamp of
            // 100.
            targetVelocity.y *= 2;
            base.characterMotor.velocity = Vector3.ClampMagnitude(targetVelocity, 100);

            base.characterDirection.moveVector = flightDirection;

            if (flightDirection != Vector3.zero)
            {
                // Rotating the direction 90° about the horizontal axis perpendicular to it gives a
                // vector at right angles to travel for the hip tilt; the flag marks downward
                // flight.
                Vector3 axis = Vector3.Cross(Vector3.up, flightDirection.normalized).normalized;
                Vector3 hipRotationVector = Quaternion.AngleAxis(90f, axis) * flightDirection.normalized;

                m_characterModelSwap.SetHipRotationVector(hipRotationVector, flightDirection.normalized.y < 0.0f);
            }
            else
            {
                m_characterModelSwap.SetHipRotationVector(Vector3.zero, false);
            }

            if (m_currentFlightFX != null && flightDirection != Vector3.zero)
            {
                Vector3 fxDir = flightDirection.normalized * 2;
                m_currentFlightFX.transform.position = transform.position + fxDir + new Vector3(0, 0.25f, 0);
                m_currentFlightFX.transform.rotation = Quaternion.LookRotation(fxDir, Vector3.up);
            }

            if (flightDirection != Vector3.zero)
            {
                // Starts Forward only when not already in it and not mid-transition, so it is not
                // restarted every tick.
                if (!IsCurrentAnimationStateRunning(m_flightForward_animStateName, 0)
                    && !IsCurrentlyTransitioningState(0))
                {
                    PlayAnimationNetworked(m_flightForward_animStateName, 0.15f);
                }

                isMoving = true;

                if (m_currentFlightSound == 0u)
                {
                    m_currentFlightSound = CharacterMainPlugin.PlaySoundEvent(base.gameObject, Sounds.flight_loop, 100);
                }
            }
            else
            {
                // When input stops, Forward leads into Halt with its sound; otherwise any state
                // other than Halt or Idle falls back to Idle.
                if (IsCurrentAnimationStateRunning(m_flightForward_animStateName, 0)
                    && !IsCurrentlyTransitioningState(0))
                {
                    PlayAnimationNetworked(m_flightHalt_animStateName, 0.15f);
                    CharacterMainPlugin.PlaySoundEvent(base.gameObject, Sounds.flight_halt, 100);
                }
                else if (!IsCurrentAnimationStateRunning(m_flightHalt_animStateName, 0)
                    && !IsCurrentAnimationStateRunning(m_flightIdle_animStateName, 0)
                    && !IsCurrentlyTransitioningState(0))
                {
                    PlayAnimationNetworked(m_flightIdle_animStateName, 0.15f);
                }

                if (m_currentFlightSound != 0u)
                {
                    CharacterMainPlugin.StopSoundEvent(ref m_currentFlightSound);
                }
                if (m_currentFlightBoostSound != 0u)
                {
                    CharacterMainPlugin.StopSoundEvent(ref m_currentFlightBoostSound);
                }
            }

            // A sprint press toggles boost, turning it on only while moving; stopping movement
            // also cancels it.
            if (hasDashed)
            {
                if (!IsBoosting())
                {
                    if (isMoving)
                    {
                        SetIsBoosting(true);
                    }
                }
                else
                {
                    SetIsBoosting(false);
                }
            }

            if (!isMoving)
            {
                SetIsBoosting(false);
            }

            //ki drain
            float kiDrainVal = m_kiHandler.GetMaxKi() * m_flightKiDrainRatePercent;

            if (IsBoosting())
            {
                kiDrainVal *= 2.5f;
            }

            // Example: with max ki 100 and a rate of 0.04, ki falls 4 per second, or 10 while
            // boosting.
            m_kiHandler.AddCurrentKi(-kiDrainVal * Time.deltaTime);
            // Flight ends only when ki reads exactly zero after this drain.
            if (m_kiHandler.GetCurrentKi() == 0)
            {
                ForceEndFlight();
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            if (!base.isAuthority)
            {
                return;
            }

            PlayAnimationNetworked(CharacterModSkillState.IdleAnimationStateName, 0.15f);
            base.characterMotor.useGravity = true;
            CharacterMainPlugin.StopSoundEvent(ref m_currentFlightSound);
            CharacterMainPlugin.StopSoundEvent(ref m_currentFlightBoostSound);

            if (m_currentFlightFX != null)
            {
                Destroy(m_currentFlightFX);
            }

            m_characterModelSwap.SetHipRotationVector(Vector3.zero, false);
            CharacterMainPlugin.DebugLog("Flight Exited");
        }

        public bool IsBoosting()
        {
            return m_isBoosting;
        }

        private void SetIsBoosting(bool isBoosting)
        {
            // Only an actual change triggers OnBoostChanged, so the start sound plays once per
            // switch.
            if (m_isBoosting != isBoosting)
            {
                m_isBoosting = isBoosting;
                OnBoostChanged();
            }
        }

        private void OnBoostChanged()
        {
            if (IsBoosting())
            {
                CharacterMainPlugin.PlaySoundEvent(base.gameObject, Sounds.flight_boost_start, 100);
                if (m_currentFlightBoostSound == 0u)
                {
                    m_currentFlightBoostSound = CharacterMainPlugin.PlaySoundEvent(base.gameObject, Sounds.flight_boost_loop, 100);
                }
            }
            else
            {
                if (m_currentFlightBoostSound != 0u)
                {
                    CharacterMainPlugin.StopSoundEvent(ref m_currentFlightBoostSound);
                }
            }

            if (m_currentFlightFX != null)
            {
                m_currentFlightFX.SetActive(IsBoosting());
            }
        }

        private void ForceEndFlight()
        {
            // Uses the public m_flightHandler field, which this class does not assign, so it must
            // be set before ki runs out.
            m_flightHandler.EndFlight(true);
        }
    }
}
