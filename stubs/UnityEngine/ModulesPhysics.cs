// Stand-in for Unity's physics module (UnityEngine.PhysicsModule): colliders, rigidbodies, overlap queries computed
// against the enabled colliders of the live scene, and rays against a ground plane at y = 0 on the "World" layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Overlap queries test each enabled collider whose layer is in the mask by its ClosestPoint.
    /// Sphere and capsule colliders compute that point from their shape and scale, and other
    /// colliders use their position. Rays only meet the ground plane.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled = true;

        /// <summary>
        /// Returns the transform's position, unlike Unity, which gives the nearest point on the
        /// collider's shape.
        /// </summary>
        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            return transform.position;
        }

        internal virtual Vector3 WorldCenter()
        {
            return transform.position;
        }

        internal static float MaxScale(Transform t)
        {
            Vector3 s = t.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 <= 0f)
            {
                return a;
            }
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        internal override Vector3 WorldCenter()
        {
            return transform.TransformPoint(center);
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = WorldCenter();
            float r = radius * MaxScale(transform);
            Vector3 d = position - c;
            return d.magnitude <= r ? position : c + d.normalized * r;
        }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        public Vector3 center;

        internal override Vector3 WorldCenter()
        {
            return transform.TransformPoint(center);
        }

        private void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            float scale = MaxScale(transform);
            r = radius * scale;
            Vector3 axis = direction == 0 ? new Vector3(1f, 0f, 0f) : direction == 2 ? new Vector3(0f, 0f, 1f) : new Vector3(0f, 1f, 0f);
            axis = transform.rotation * axis;
            float half = Mathf.Max(0f, height * 0.5f * scale - r);
            Vector3 c = WorldCenter();
            a = c - axis * half;
            b = c + axis * half;
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            Vector3 s = ClosestOnSegment(a, b, position);
            Vector3 d = position - s;
            return d.magnitude <= r ? position : s + d.normalized * r;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        /// <summary>
        /// Moves by velocity alone, with no gravity or collisions, unlike Unity's physics step.
        /// </summary>
        private void FixedUpdate()
        {
            transform.position += velocity * Time.fixedDeltaTime;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }

    public struct LayerMask
    {
        private static readonly List<string> s_names = new List<string> { "Default" };

        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }

        // Layers are numbered by name in the order the game first asks for them.
        public static int NameToLayer(string layerName)
        {
            // An unknown name gets a new index here, where Unity returns -1.
            int index = s_names.IndexOf(layerName);
            if (index < 0)
            {
                s_names.Add(layerName);
                index = s_names.Count - 1;
            }
            return index;
        }
    }

    public static class Physics
    {
        private static List<Collider> Live(int layerMask)
        {
            var result = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    result.Add(c);
                }
            }
            return result;
        }

        private static Collider[] Overlap(int layerMask, Func<Collider, bool> touches)
        {
            return Live(layerMask).Where(touches).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            return Overlap(layerMask, c => (c.ClosestPoint(position) - position).magnitude <= radius);
        }

        // The segment's point nearest the collider: from its centre, then once more from the collider's nearest point.
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask)
        {
            return Overlap(layerMask, c =>
            {
                Vector3 s = Collider.ClosestOnSegment(point0, point1, c.ClosestPoint(Collider.ClosestOnSegment(point0, point1, c.WorldCenter())));
                return (c.ClosestPoint(s) - s).magnitude <= radius;
            });
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            Quaternion inverse = Quaternion.Inverse(orientation);
            return Overlap(layerMask, c =>
            {
                Vector3 local = inverse * (c.ClosestPoint(center) - center);
                return Mathf.Abs(local.x) <= halfExtents.x && Mathf.Abs(local.y) <= halfExtents.y && Mathf.Abs(local.z) <= halfExtents.z;
            });
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var ray = new Ray(origin, direction);
            hitInfo = default(RaycastHit);
            if ((layerMask & (1 << LayerMask.NameToLayer("World"))) == 0 || ray.direction.y >= 0f || origin.y < 0f)
            {
                return false;
            }
            float t = origin.y / -ray.direction.y;
            if (t > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit { point = ray.origin + ray.direction * t, normal = Vector3.up, distance = t };
            return true;
        }
    }
}
