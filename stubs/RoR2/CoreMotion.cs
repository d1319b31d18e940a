// Stand-in for Risk of Rain 2's game code (RoR2 assembly): character movement, facing, player input bank and camera parameters.
using UnityEngine;
namespace RoR2
{
    public class CharacterMotor : MonoBehaviour
    {
        public const float gravity = -30f;
        public Vector3 velocity;
        public Vector3 moveDirection;
        public Vector3 rootMotion;
        public bool useGravity = true;
        public int jumpCount;
        public float airControl = 0.25f;
        private const float Mass = 100f;
        public bool disableAirControlUntilCollision;
        public bool isGrounded { get; private set; }
        public KinematicCharacterController.KinematicCharacterMotor Motor => GetComponent<KinematicCharacterController.KinematicCharacterMotor>();

        public void ApplyForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            Vector3 change = force * (1f / Mass);
            if (isGrounded && !alwaysApply && change.y < 0f)
            {
                change.y = 0f;
            }
            velocity += change;
            if (change.y > 0f && Motor)
            {
                Motor.ForceUnground();
            }
            this.disableAirControlUntilCollision |= disableAirControlUntilCollision;
        }

        private void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            CharacterBody body = GetComponent<CharacterBody>();
            float speed = body ? body.moveSpeed : 7f;
            float accel = (body ? body.acceleration : 80f) * (isGrounded ? 1f : (disableAirControlUntilCollision ? 0f : airControl));
            Vector3 horizontal = new Vector3(velocity.x, 0f, velocity.z);
            Vector3 target = new Vector3(moveDirection.x, 0f, moveDirection.z) * speed;
            Vector3 delta = target - horizontal;
            float step = accel * dt;
            horizontal = delta.magnitude <= step ? target : horizontal + delta.normalized * step;
            velocity.x = horizontal.x;
            velocity.z = horizontal.z;
            if (useGravity && !isGrounded)
            {
                velocity.y += gravity * dt;
            }
            bool unground = Motor && Motor.mustUnground;
            if (unground)
            {
                Motor.mustUnground = false;
            }
            Vector3 position = transform.position + velocity * dt + rootMotion;
            rootMotion = Vector3.zero;
            // The ground in this stub is the flat plane at height zero, and nothing else collides;
            // the game's motor moves through its kinematic character controller against scene
            // geometry.
            if (position.y <= 0f && velocity.y <= 0f && !unground)
            {
                position.y = 0f;
                velocity.y = 0f;
                isGrounded = true;
                jumpCount = 0;
                disableAirControlUntilCollision = false;
            }
            else
            {
                isGrounded = false;
                position.y = Mathf.Max(position.y, 0f);
            }
            transform.position = position;
        }
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
        public Animator modelAnimator;
        public Transform targetTransform;
        public float turnSpeed = 720f;

        public Vector3 forward
        {
            get { return Target.forward; }
            set
            {
                value.y = 0f;
                if (value.sqrMagnitude > 0f)
                {
                    Target.rotation = Quaternion.LookRotation(value.normalized);
                }
            }
        }

        private Transform Target => targetTransform ? targetTransform : transform;

        private void Update()
        {
            Vector3 want = new Vector3(moveVector.x, 0f, moveVector.z);
            if (want.sqrMagnitude > 0f)
            {
                Target.rotation = Quaternion.RotateTowards(Target.rotation, Quaternion.LookRotation(want.normalized), turnSpeed * Time.deltaTime);
            }
        }
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down;
            public bool wasDown;
            public bool justPressed => down && !wasDown;

            public void PushState(bool newState)
            {
                wasDown = down;
                down = newState;
            }
        }

        public Vector3 moveVector;
        public ButtonState skill1, skill2, skill3, skill4, jump, sprint;
        private Vector3 m_aimDirection = Vector3.forward;

        public Vector3 aimDirection
        {
            get { return m_aimDirection; }
            set { m_aimDirection = value.normalized; }
        }

        // The body aims from its chest, above its feet.
        public Vector3 aimOrigin => transform.position + new Vector3(0f, 1.5f, 0f);

        /// <summary>
        /// Aim rays start at a fixed offset above the object's position in this stub, whereas the
        /// game takes the origin from the body's aim origin transform.
        /// </summary>
        public Ray GetAimRay()
        {
            return new Ray(aimOrigin, aimDirection);
        }
    }

    public class CharacterCameraParams : ScriptableObject
    {
        public Vector3 standardLocalCameraPos = new Vector3(0f, 0f, -5f);
    }

    public class CameraTargetParams : MonoBehaviour
    {
        public enum AimType { Standard, Sprinting }

        public AimType aimMode;
        public CharacterCameraParams cameraParams;
        public Vector2 recoil;

        private void Awake()
        {
            if (!cameraParams)
            {
                cameraParams = ScriptableObject.CreateInstance<CharacterCameraParams>();
            }
        }

        public void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax)
        {
            recoil += new Vector2(Random.Range(horizontalMin, horizontalMax), Random.Range(verticalMin, verticalMax));
        }
    }
}
