// Stand-in for the engine's physics (engine not available): colliders, rigidbodies and the CharacterController hold their
// values. The queries (Raycast, Linecast, SphereCast, OverlapSphere, CheckCapsule, Collider.Raycast) are plain geometry
// against the enabled colliders of the active objects of the loaded scenes: a box, sphere, capsule or CharacterController
// shape as its component and transform (position, rotation, scale) set it, the layer mask against the object's layer,
// triggers as Physics.queriesHitTriggers says, within the max distance, the nearest hit first with its point, normal,
// distance and collider; a cast that starts inside a shape does not hit it. No simulation: a CharacterController moves its
// transform by the motion asked; its foot stops on the top of a solid box collider it comes down on (the ground).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum PhysicMaterialCombine { Average = 0, Minimum = 2, Multiply = 1, Maximum = 3 }

    public partial struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        /// <summary>
        /// Always -1 in this stub, even for a MeshCollider; Unity gives the hit triangle's index
        /// for mesh colliders.
        /// </summary>
        public int triangleIndex { get { return -1; } }
    }

    public partial class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }
    }

    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get { return material; } set { material = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public float contactOffset { get; set; } = 0.01f;
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            return Vector3.Max(b.min, Vector3.Min(b.max, position));
        }
        /// <summary>
        /// Clamps to the bounds box rather than the shape, so beside a sphere or capsule it can
        /// give a point that lies off the collider; Unity's ClosestPoint gives the nearest point of
        /// the shape itself.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) { return ClosestPointOnBounds(position); }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Cast(ray.origin, ray.direction, 0f, maxDistance, out hitInfo); }

        /// <summary>The shape in the world: a capsule (the segment a-b grown by r; a sphere when a == b) or, when r &lt; 0, the
        /// box of centre a and half size b turned by rot.</summary>
        internal virtual void Shape(out Vector3 a, out Vector3 b, out float r, out Quaternion rot)
        {
            a = bounds.center; b = bounds.extents; r = -1f; rot = Quaternion.identity;
        }

        internal static void Capsule(Transform t, Vector3 center, float radius, float height, int direction, out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = Vector3.Scale(t.lossyScale, t.lossyScale), axis = Vector3.zero;
            axis[direction] = 1f;
            r = radius * Mathf.Sqrt(Mathf.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]));
            axis = t.rotation * axis * Mathf.Max(0f, height * Mathf.Sqrt(s[direction]) / 2f - r);
            a = t.TransformPoint(center) - axis; b = t.TransformPoint(center) + axis;
        }

        /// <summary>The shape's point nearest to p (p itself inside).</summary>
        internal Vector3 Closest(Vector3 p)
        {
            Vector3 a, b; float r; Quaternion rot;
            Shape(out a, out b, out r, out rot);
            if (r < 0f) return a + rot * Vector3.Max(-b, Vector3.Min(b, Quaternion.Inverse(rot) * (p - a)));
            Vector3 s = OnSegment(a, b, p);
            return (p - s).magnitude <= r ? p : s + (p - s).normalized * r;
        }

        internal static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            float l = (b - a).sqrMagnitude;
            return l == 0f ? a : a + (b - a) * Mathf.Clamp01(Vector3.Dot(p - a, b - a) / l);
        }

        /// <summary>A sphere of the radius (0: a ray) moved from the origin along the unit direction: where it first touches
        /// the shape within maxDistance; nothing when it starts touching it.</summary>
        internal bool Cast(Vector3 o, Vector3 d, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 a, b, n = Vector3.zero; float r; Quaternion rot;
            Shape(out a, out b, out r, out rot);
            if ((Closest(o) - o).magnitude <= radius) return false;
            float t = -1f;
            if (r >= 0f) t = RayCapsule(o, d, a, b, r + radius, ref n, t);
            else
                // the box grown by the radius: three boxes each grown along one axis, and its twelve edges' capsules
                for (int i = 0; i < 3; i++)
                {
                    Vector3 half = b, edge = Vector3.zero;
                    half[i] += radius;
                    t = RayBox(o, d, a, rot, half, ref n, t);
                    edge[i] = b[i];
                    for (int k = 0; radius > 0f && k < 4; k++)
                    {
                        Vector3 side = b;
                        side[i] = 0f;
                        side[(i + 1) % 3] *= k % 2 == 0 ? 1f : -1f;
                        side[(i + 2) % 3] *= k < 2 ? 1f : -1f;
                        t = RayCapsule(o, d, a + rot * (side - edge), a + rot * (side + edge), radius, ref n, t);
                    }
                }
            if (t < 0f || t > maxDistance) return false;
            hit.distance = t; hit.normal = n; hit.point = o + d * t - n * radius; hit.collider = this;
            return true;
        }

        /// <summary>The ray's first entry into the capsule, if nearer than the best so far (t &lt; 0: none yet).</summary>
        private static float RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, ref Vector3 n, float best)
        {
            float t = -1f, l = (b - a).sqrMagnitude;
            if (l > 0f)
            {
                // the side: the distance from the axis, across it, is r
                Vector3 dp = d - (b - a) * (Vector3.Dot(d, b - a) / l), op = (o - a) - (b - a) * (Vector3.Dot(o - a, b - a) / l);
                float qa = dp.sqrMagnitude, qb = Vector3.Dot(op, dp), disc = qb * qb - qa * (op.sqrMagnitude - r * r);
                if (qa > 0f && disc >= 0f)
                {
                    float s = (-qb - Mathf.Sqrt(disc)) / qa, along = Vector3.Dot(o + d * s - a, b - a) / l;
                    if (s >= 0f && along >= 0f && along <= 1f) t = s;
                }
            }
            foreach (Vector3 c in new[] { a, b })
            {
                // the ends' spheres
                float qb = Vector3.Dot(o - c, d), disc = qb * qb - (o - c).sqrMagnitude + r * r, s = -qb - Mathf.Sqrt(Mathf.Max(0f, disc));
                if (disc >= 0f && s >= 0f && (t < 0f || s < t)) t = s;
            }
            if (t < 0f || (best >= 0f && best <= t)) return best;
            n = (o + d * t - OnSegment(a, b, o + d * t)).normalized;
            return t;
        }

        /// <summary>The ray's entry into the turned box, if nearer than the best so far.</summary>
        private static float RayBox(Vector3 o, Vector3 d, Vector3 c, Quaternion rot, Vector3 half, ref Vector3 n, float best)
        {
            Quaternion inv = Quaternion.Inverse(rot);
            Vector3 lo = inv * (o - c), ld = inv * d;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (ld[i] == 0f) { if (Mathf.Abs(lo[i]) > half[i]) return best; continue; }
                float t1 = (-half[i] - lo[i]) / ld[i], t2 = (half[i] - lo[i]) / ld[i];
                if (Mathf.Min(t1, t2) > near) { near = Mathf.Min(t1, t2); axis = i; }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (axis < 0 || near > far || near < 0f || (best >= 0f && best <= near)) return best;
            Vector3 face = Vector3.zero;
            face[axis] = ld[axis] > 0f ? -1f : 1f;
            n = rot * face;
            return near;
        }
    }
    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
        internal override void Shape(out Vector3 a, out Vector3 b, out float r, out Quaternion rot)
        {
            Vector3 s = Vector3.Scale(size, transform.lossyScale) / 2f;
            a = transform.TransformPoint(center); b = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); r = -1f; rot = transform.rotation;
        }
    }
    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { float d = radius * 2f * transform.lossyScale.x; return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d)); } }
        internal override void Shape(out Vector3 a, out Vector3 b, out float r, out Quaternion rot)
        {
            Vector3 s = transform.lossyScale;
            a = b = transform.TransformPoint(center); r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); rot = Quaternion.identity;
        }
    }
    public partial class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(new Vector3(radius * 2f, height, radius * 2f), transform.lossyScale)); } }
        internal override void Shape(out Vector3 a, out Vector3 b, out float r, out Quaternion rot)
        {
            Capsule(transform, center, radius, height, direction, out a, out b, out r); rot = Quaternion.identity;
        }
    }
    public partial class MeshCollider : Collider
    {
        /// <summary>
        /// MeshCollider has no Shape override, so queries see it as a zero-size box at its
        /// transform's position, because the base bounds has no size; sharedMesh and convex are
        /// never read here, unlike Unity, which collides against the mesh.
        /// </summary>
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        /// <summary>
        /// Moves the transform at once; Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion r) { transform.rotation = r; }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        /// <summary>
        /// Force and Acceleration do nothing, and Impulse and VelocityChange only change velocity
        /// at once (an impulse of (0, 2, 0) on a mass of 2 adds (0, 1, 0)); with no simulation the
        /// velocity never moves the body, unlike Unity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { if (mode == ForceMode.Impulse || mode == ForceMode.VelocityChange) velocity += mode == ForceMode.Impulse ? force / mass : force; }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
        /// <summary>
        /// AddTorque, AddExplosionForce, Sleep and WakeUp have no effect here, and IsSleeping is
        /// always false, where Unity applies the torque or force and tracks sleeping bodies.
        /// </summary>
        public void AddTorque(Vector3 torque) { }
        public void AddTorque(Vector3 torque, ForceMode mode) { }
        public void AddExplosionForce(float force, Vector3 position, float radius) { }
        public void AddExplosionForce(float force, Vector3 position, float radius, float upwards, ForceMode mode = ForceMode.Force) { }
        public void Sleep() { }
        public void WakeUp() { }
        public bool IsSleeping() { return false; }
    }

    public partial class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public bool detectCollisions { get; set; } = true;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        /// <summary>
        /// Only the transform position's x and z are tested against enabled non-trigger
        /// BoxColliders, and only for landing on their top: other collider kinds, side and ceiling
        /// contact, radius, slopeLimit and skinWidth are never used, where Unity sweeps the whole
        /// capsule against every collider and can report Sides and Above.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 from = transform.position, to = from + motion;
            float foot = center.y - height / 2f;
            collisionFlags = CollisionFlags.None;
            foreach (BoxCollider box in FindObjectsOfType<BoxCollider>())
            {
                Bounds b = box.bounds;
                if (!box.enabled || box.isTrigger || to.x < b.min.x || to.x > b.max.x || to.z < b.min.z || to.z > b.max.z) continue;
                if (to.y + foot < b.max.y && from.y + foot >= b.max.y - stepOffset)
                {
                    to.y = b.max.y - foot;
                    collisionFlags = CollisionFlags.Below;
                }
            }
            transform.position = to;
            velocity = Time.deltaTime > 0f ? (to - from) / Time.deltaTime : Vector3.zero;
            isGrounded = collisionFlags == CollisionFlags.Below;
            return collisionFlags;
        }
        /// <summary>
        /// Always returns false and moves by the whole speed vector, y included, with no gravity;
        /// Unity's SimpleMove ignores the y speed, applies gravity and returns whether the
        /// controller is grounded.
        /// </summary>
        public bool SimpleMove(Vector3 speed) { Move(speed * Time.deltaTime); return false; }
        internal override void Shape(out Vector3 a, out Vector3 b, out float r, out Quaternion rot)
        {
            Capsule(transform, center, radius, height, 1, out a, out b, out r); rot = Quaternion.identity;
        }
    }

    public partial class ControllerColliderHit
    {
        public CharacterController controller { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
        public float moveLength { get; internal set; }
    }

    public partial struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }

    public partial class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask); }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) { RaycastHit hit; return Raycast(ray, out hit, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask); }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit hit; return Linecast(start, end, out hit, layerMask); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask); }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            RaycastHit hit;
            foreach (Collider c in Queried(layerMask))
                if (ray.direction != Vector3.zero && c.Cast(ray.origin, ray.direction, radius, maxDistance, out hit) && hit.distance < hitInfo.distance) hitInfo = hit;
            if (hitInfo.collider == null) hitInfo = new RaycastHit();
            return hitInfo.collider != null;
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Queried(layerMask).FindAll(c => (c.Closest(position) - position).magnitude <= radius).ToArray();
        }
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask)
        {
            return Queried(layerMask).Exists(c =>
            {
                // the segment's point nearest the shape, by turns
                Vector3 p = start;
                // Eight rounds of alternating nearest points only approach the closest pair
                // between the segment and the shape, where Unity tests the capsule exactly.
                for (int i = 0; i < 8; i++) p = Collider.OnSegment(start, end, c.Closest(p));
                return (c.Closest(p) - p).magnitude <= radius;
            });
        }

        /// <summary>The enabled colliders of the active objects on the mask's layers (triggers if queriesHitTriggers).</summary>
        private static List<Collider> Queried(int layerMask)
        {
            return new List<Collider>(Object.FindObjectsOfType<Collider>()).FindAll(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger));
        }
        public static void IgnoreLayerCollision(int layer1, int layer2) { }
    }
}
