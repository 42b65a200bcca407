// Stand-in for the Unity engine's physics (UnityEngine): raycasts against the enabled box, sphere
// and capsule colliders of active objects (nearest hit, layer mask, triggers); rigidbodies,
// joints and the character controller hold plain state and move plainly. No simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Raycast checks each enabled collider on an active object, skips it for trigger or layer
    /// rules, and asks its shape for an entry distance and normal through Intersect, keeping the
    /// nearest hit within range. Boxes work in their local space, while spheres and capsules work
    /// in world space. Rigidbody forces change velocity at once, and CharacterController stops at a
    /// flat ground height it holds itself.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    /// <summary>Where a ray met a collider.</summary>
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    /// <summary>Casts rays against the colliders of the scene.</summary>
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;

        /// <summary>
        /// A mask of -1 takes every layer, Ignore Raycast included, while Unity's default mask
        /// leaves that layer out.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, -1, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, -1, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { return Raycast(ray, out hit, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) { return Raycast(new Ray(origin, direction), out hit, maxDistance, -1, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return Raycast(new Ray(origin, direction), out _, maxDistance, -1, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hit = new RaycastHit();
            bool found = false;
            bool triggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (c.isTrigger && !triggers) || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                // A ray starting inside a box or sphere hits it at distance 0 here, while Unity
                // does not report a collider that contains the ray's origin.
                if (c.Intersect(ray, out float d, out Vector3 n) && d <= maxDistance && (!found || d < hit.distance))
                {
                    found = true;
                    hit = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c };
                }
            }
            return found;
        }
    }

    /// <summary>A shape that rays hit.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        /// <summary>Distance along the ray to the shape's surface, and the normal there.</summary>
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal) { distance = 0; normal = Vector3.zero; return false; }
    }

    /// <summary>A box, tested in its own space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0; normal = Vector3.zero;
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - transform.InverseTransformPoint(ray.origin);
            float scale = d.magnitude;
            if (scale == 0f) return false;
            d /= scale;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = 0; float sign = 1f;
            for (int i = 0; i < 3; i++)
            {
                float half = At(size, i) * 0.5f;
                if (Mathf.Abs(At(d, i)) < 1e-8f) { if (At(o, i) < -half || At(o, i) > half) return false; continue; }
                float t1 = (-half - At(o, i)) / At(d, i), t2 = (half - At(o, i)) / At(d, i);
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmax < 0f) return false;
            float t = Mathf.Max(tmin, 0f);
            Vector3 localNormal = Axis(axis, sign);
            normal = transform.TransformDirection(localNormal).normalized;
            distance = t / scale;
            return true;
        }
        static float At(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        internal static Vector3 Axis(int i, float length) { return new Vector3(i == 0 ? length : 0f, i == 1 ? length : 0f, i == 2 ? length : 0f); }
    }

    /// <summary>A sphere in world space (radius scaled by the largest axis).</summary>
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f); } }
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            return SphereHit(ray, transform.TransformPoint(center), WorldRadius, out distance, out normal);
        }
        internal static bool SphereHit(Ray ray, Vector3 c, float r, out float distance, out Vector3 normal)
        {
            distance = 0; normal = Vector3.zero;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float q = oc.sqrMagnitude - r * r;
            float disc = b * b - q;
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f) t = q <= 0f ? 0f : -b + Mathf.Sqrt(disc);
            if (t < 0f) return false;
            distance = t;
            normal = (ray.GetPoint(t) - c).normalized;
            return true;
        }
    }

    /// <summary>A capsule along one local axis (0 x, 1 y, 2 z).</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * height); } }
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            // The capsule is tested as nine spheres along its axis, with the radius scaled by the
            // larger of the x and z scales whatever the direction, unlike Unity's exact capsule.
            Vector3 axis = BoxCollider.Axis(direction, Mathf.Max(0f, height * 0.5f - radius));
            Vector3 a = transform.TransformPoint(center - axis), b = transform.TransformPoint(center + axis);
            float r = radius * Mathf.Max(transform.lossyScale.x, transform.lossyScale.z);
            distance = float.PositiveInfinity; normal = Vector3.zero;
            bool found = false;
            for (int i = 0; i <= 8; i++)
            {
                if (SphereCollider.SphereHit(ray, Vector3.Lerp(a, b, i / 8f), r, out float d, out Vector3 n) && d < distance)
                {
                    found = true; distance = d; normal = n;
                }
            }
            return found;
        }
    }

    /// <summary>A physics body: plain state.</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public RigidbodyInterpolation interpolation;
        public int solverIterations = 6;
        public int solverVelocityIterations = 1;
        public bool detectCollisions = true;
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        /// <summary>
        /// Acceleration is divided by mass here as Force is, and isKinematic is not checked, while
        /// Unity ignores mass for Acceleration and ignores forces on a kinematic body.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? force / (mode == ForceMode.Impulse ? mass : 1f) : force * Time.fixedDeltaTime / mass; }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force, ForceMode.Force); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }
        /// <summary>
        /// The position only sets the direction here, while Unity's force falls off over the radius
        /// and does nothing beyond it.
        /// </summary>
        public void AddExplosionForce(float force, Vector3 position, float radius) { AddForce((transform.position - position).normalized * force, ForceMode.Force); }
        public void AddTorque(Vector3 torque) { angularVelocity += torque * Time.fixedDeltaTime / mass; }
        public void WakeUp() { }
        public void Sleep() { }
    }

    /// <summary>A ragdoll joint: holds the connected body.</summary>
    public class CharacterJoint : Component
    {
        public Rigidbody connectedBody;
        public bool enableProjection;
    }

    /// <summary>Moves a character by the motion given; grounded when it stops falling at ground height 0.</summary>
    public class CharacterController : Collider
    {
        public float height = 2f;
        public float radius = 0.5f;
        public Vector3 center;
        public float stepOffset = 0.3f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        /// <summary>
        /// Move ignores other colliders and stepOffset and stops only at groundHeight, a field
        /// Unity lacks; rays never hit this controller, since it does not override Intersect.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            isGrounded = false;
            if (p.y <= groundHeight) { p.y = groundHeight; isGrounded = true; }
            velocity = Time.deltaTime > 0f ? (p - transform.position) / Time.deltaTime : Vector3.zero;
            transform.position = p;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
        /// <summary>
        /// Unlike Unity, SimpleMove keeps the y of speed and adds no gravity.
        /// </summary>
        public bool SimpleMove(Vector3 speed) { Move(speed * Time.deltaTime); return isGrounded; }
        /// <summary>The height of the flat ground the controller stands on.</summary>
        public float groundHeight;
    }

    /// <summary>A 2D collider (holds its values).</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }
    public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }
}
