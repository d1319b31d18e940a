/*
 * Drives the character's animator parameters from its motor and body on the owning client, and
 * forwards them to the server. Start calls Init, which caches the direction, motor and body
 * components, swaps in the animator found by FindCorrectAnimator and initialises sibling
 * CharacterModComponents. It retries that initialisation every second until all of them report
 * ready. Init also builds five named parameter containers and looks up a NetworkUser. Each frame,
 * UpdateAnimationData computes moving, grounded, vertical velocity and speed-scale values, writes
 * them to the local animator and puts them in those containers. It sends the containers through
 * the plugin's server requests only when netMsgTimer has passed.
 */
using RoR2;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace NS_Goku {
    public class NetworkHandler : NetworkBehaviour {
        private CharacterMainPlugin.ClientAnimatorBoolContainer isMovingContainer;
        private CharacterMainPlugin.ClientAnimatorBoolContainer isGroundedContainer;
        private CharacterMainPlugin.ClientAnimatorFloatContainer isGroundedFloatContainer;
        private CharacterMainPlugin.ClientAnimatorFloatContainer moveSpeedScaleContainer;
        private CharacterMainPlugin.ClientAnimatorFloatContainer yVelocityContainer;

        NetworkIdentity thisInstance;
        /// <summary>
        /// Found by matching netId in NetworkUser's instance list; it is null when no user has the
        /// same netId.
        /// </summary>
        NetworkUser thisUser;

        private float speedScale = 1f;

        /// <summary>
        /// Minimum gap in seconds between batches of animator messages.
        /// </summary>
        private float netMsgCooldown = 0.1f;
        private float netMsgTimer;

        public CharacterDirection m_characterDirection;
        public CharacterMotor m_characterMotor;
        public CharacterBody m_characterBody;

        void Start() {
            Init();
        }
        /// <summary>
        /// True only when all three cached components were found.
        /// </summary>
        public bool IsSetup() {
            return m_characterMotor != null && m_characterDirection != null && m_characterBody != null;
        }
        public void Init() {

            m_characterDirection = GetComponent<CharacterDirection>();
            m_characterMotor = GetComponent<CharacterMotor>();
            m_characterBody = GetComponent<CharacterBody>();

            var animator = CharacterMainPlugin.FindCorrectAnimator(m_characterDirection);

            // Replaces the direction's animator when FindCorrectAnimator returns a different one,
            // so all parameter writes go to that animator.
            if (m_characterDirection.modelAnimator != animator) {
                m_characterDirection.modelAnimator = animator;
            }

            // A failed setup is only logged; Update later skips its work while IsSetup is false.
            if (!IsSetup()) {
                CharacterMainPlugin.DebugLog("NetworkHandler::Init(); Failed; !IsSetup()");
            }

            InitialiseAllGokuComponents();
            InitNetworkStuff();

            // Cancelling first means a second call to Init does not stack a second repeating
            // invoke.
            CancelInvoke("InitialiseAllGokuComponents");
            InvokeRepeating("InitialiseAllGokuComponents", 1f, 1f);
        }
        /// <summary>
        /// UpdateAnimationData must run before UpdateNetMsgTimer. The sends are gated on Time.time
        /// having passed netMsgTimer, and the timer is pushed forward right after. In the other
        /// order, no message would ever be sent.
        /// </summary>
        void Update() {
            if (!hasAuthority) {
                return;
            }

            if (IsSetup()) {
                UpdateAnimationData();
                UpdateNetMsgTimer();
            }
        }
        /// <summary>
        /// Null components and those already initialised leave allInitialised true. The retry stops
        /// as soon as one pass finds every component ready.
        /// </summary>
        void InitialiseAllGokuComponents() {
            if (!hasAuthority) {
                return;
            }

            bool allInitialised = true;
            CharacterModComponent[] components = transform.GetComponents<CharacterModComponent>();

            for (int i = 0; i < components.Length; i++) {
                var component = components[i];

                if (component != null && !component.IsInit()) {
                    component.Init();

                    if (!component.IsInit()) {
                        allInitialised = false;
                    }
                }
            }

            if (allInitialised) {
                CancelInvoke("InitialiseAllGokuComponents");
            }
        }
        /// <summary>
        /// Each container is created only once. It holds the character GameObject and the animator
        /// parameter name it mirrors.
        /// </summary>
        void InitNetworkStuff() {
            if (isMovingContainer == null) {
                isMovingContainer = new CharacterMainPlugin.ClientAnimatorBoolContainer();
                isMovingContainer.characterDirection = m_characterDirection.gameObject;
                isMovingContainer.animName = "isMoving";
            }

            if (isGroundedContainer == null) {
                isGroundedContainer = new CharacterMainPlugin.ClientAnimatorBoolContainer();
                isGroundedContainer.characterDirection = m_characterDirection.gameObject;
                isGroundedContainer.animName = "isGrounded";
            }

            if (isGroundedFloatContainer == null) {
                isGroundedFloatContainer = new CharacterMainPlugin.ClientAnimatorFloatContainer();
                isGroundedFloatContainer.characterDirection = m_characterDirection.gameObject;
                isGroundedFloatContainer.animName = "isGroundedFloat";
            }

            if (yVelocityContainer == null) {
                yVelocityContainer = new CharacterMainPlugin.ClientAnimatorFloatContainer();
                yVelocityContainer.characterDirection = m_characterDirection.gameObject;
                yVelocityContainer.animName = "yVelocity";
            }

            if (moveSpeedScaleContainer == null) {
                moveSpeedScaleContainer = new CharacterMainPlugin.ClientAnimatorFloatContainer();
                moveSpeedScaleContainer.characterDirection = m_characterDirection.gameObject;
                moveSpeedScaleContainer.animName = "moveSpeedScale";
            }


            thisInstance = GetComponent<NetworkIdentity>();
            thisUser = NetworkUser.readOnlyInstancesList.Where(x => x.netId == thisInstance.netId).FirstOrDefault();
        }
        private void UpdateNetMsgTimer() {
            // Example: at time 5.03 with the timer at 5.00, this frame's sends go out and the
            // timer moves to 5.13. Frames before 5.13 update only the local animator.
            if (Time.time > netMsgTimer) {
                netMsgTimer = Time.time + netMsgCooldown;
            }
        }





        public void UpdateAnimationData() {

            if (!IsSetup()) {
                CharacterMainPlugin.DebugLog("UpdateAnimationData() Failed; !IsSetup()");
                return;
            }

            if (m_characterDirection.modelAnimator == null) {
                CharacterMainPlugin.DebugLog("characterDirection.modelAnimator == null");
                return;
            }

            // All five containers are created together in InitNetworkStuff, so this one stands for
            // the rest.
            if (isMovingContainer == null) {
                CharacterMainPlugin.DebugLog("CONTAINER DED");
                return;
            }

            // Moving means grounded with a speed above 0.01; an airborne character always counts
            // as not moving.
            if (m_characterMotor.isGrounded && m_characterMotor.velocity.magnitude > 0.01f) {
                isMovingContainer.animBool = true;

                if (Time.time > netMsgTimer) {
                    CharacterMainPlugin.NetServerRequestAnimBool.Invoke(isMovingContainer, thisUser);
                }

                // The local animator is set every frame, whether or not a message was sent this
                // frame.
                m_characterDirection.modelAnimator.SetBool("isMoving", true);
            }
            else {
                isMovingContainer.animBool = false;

                if (Time.time > netMsgTimer) {
                    CharacterMainPlugin.NetServerRequestAnimBool.Invoke(isMovingContainer, thisUser);
                }

                m_characterDirection.modelAnimator.SetBool("isMoving", false);
            }

            m_characterDirection.modelAnimator.SetFloat("yVelocity", m_characterMotor.velocity.y);

            yVelocityContainer.animFloat = m_characterMotor.velocity.y;

            if (Time.time > netMsgTimer) {
                CharacterMainPlugin.NetServerRequestAnimFloat.Invoke(yVelocityContainer, thisUser);
            }

            m_characterDirection.modelAnimator.SetBool("isGrounded", m_characterMotor.isGrounded);
            isGroundedContainer.animBool = m_characterMotor.isGrounded;

            if (Time.time > netMsgTimer) {
                CharacterMainPlugin.NetServerRequestAnimBool.Invoke(isGroundedContainer, thisUser);
            }

            // Grounded is also sent as 1 or 0 so it can be used as a float parameter.
            m_characterDirection.modelAnimator.SetFloat("isGroundedFloat", m_characterMotor.isGrounded ? 1f : 0f);
            isGroundedFloatContainer.animFloat = m_characterMotor.isGrounded ? 1f : 0f;

            if (Time.time > netMsgTimer) {
                CharacterMainPlugin.NetServerRequestAnimFloat.Invoke(isGroundedFloatContainer, thisUser);
            }

            // Half of the speed above base is kept: moveSpeed 10.5 over base 7 gives 1.5, which
            // becomes 1.25. At base speed the scale is exactly 1.
            speedScale = m_characterBody.moveSpeed / m_characterBody.baseMoveSpeed;

            speedScale = ((speedScale - 1f) * 0.5f) + 1f;

            m_characterDirection.modelAnimator.SetFloat("moveSpeedScale", speedScale);

            moveSpeedScaleContainer.animFloat = speedScale;

            if (Time.time > netMsgTimer) {
                CharacterMainPlugin.NetServerRequestAnimFloat.Invoke(moveSpeedScaleContainer, thisUser);
            }


        }
    }
}
