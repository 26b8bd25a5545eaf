// Stand-in for the Unity engine: 2D physics, plain (as Physics.cs): Rigidbody2D integration, 2D colliders with
// world bounds, Physics2D raycasts against boxes, circles and edges, overlap-based trigger/collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode2D { None = 0, Discrete = 0, Continuous = 1 }
    public enum RigidbodySleepMode2D { NeverSleep, StartAwake, StartAsleep }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
    }

    public class Rigidbody2D : Component
    {
        internal Vector2 _force;
        internal float _torque;

        public Rigidbody2D() { PhysicsWorld.Bodies2D.Add(this); }

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float inertia { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
        public bool fixedAngle { get { return freezeRotation; } set { freezeRotation = value; } }
        public bool freezeRotation { get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; } set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; } }
        public RigidbodyConstraints2D constraints { get; set; }
        public RigidbodyInterpolation2D interpolation { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        public RigidbodySleepMode2D sleepMode { get; set; } = RigidbodySleepMode2D.StartAwake;
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public Vector2 centerOfMass { get; set; }
        public Vector2 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public float rotation { get { return transform.eulerAngles.z; } set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); } }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) { if (mode == ForceMode2D.Force) { _force += f; } else { velocity += f / mass; } }
        public void AddRelativeForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) { AddForce(transform.TransformDirection(f), mode); }
        public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force) { if (mode == ForceMode2D.Force) { _torque += t; } else { angularVelocity += t / inertia * Mathf.Rad2Deg; } }

        public void AddForceAtPosition(Vector2 f, Vector2 p, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(f, mode);
            Vector2 r = p - worldCenterOfMass;
            AddTorque(r.x * f.y - r.y * f.x, mode);
        }

        public Vector2 GetPointVelocity(Vector2 p) { Vector2 r = p - worldCenterOfMass; float w = angularVelocity * Mathf.Deg2Rad; return velocity + new Vector2(-w * r.y, w * r.x); }
        public void MovePosition(Vector2 p) { position = p; }
        public void MoveRotation(float angle) { rotation = angle; }
        /// <summary>
        /// In this stub, Sleep only zeroes the velocities. IsSleeping always gives false, IsAwake
        /// always gives true and WakeUp does nothing, unlike Unity, which tracks the body's sleep
        /// state.
        /// </summary>
        public void Sleep() { velocity = Vector2.zero; angularVelocity = 0f; }
        public void WakeUp() { }
        public bool IsSleeping() { return false; }
        public bool IsAwake() { return true; }

        internal void Integrate(float dt)
        {
            if (!isKinematic && simulated)
            {
                Vector2 v = (velocity + (Physics2D.gravity * gravityScale + _force / mass) * dt) * (1f / (1f + drag * dt));
                float w = (angularVelocity + _torque / inertia * Mathf.Rad2Deg * dt) * (1f / (1f + angularDrag * dt));
                v = new Vector2((constraints & RigidbodyConstraints2D.FreezePositionX) != 0 ? 0f : v.x, (constraints & RigidbodyConstraints2D.FreezePositionY) != 0 ? 0f : v.y);
                velocity = v;
                angularVelocity = freezeRotation ? 0f : w;
                transform.position += (Vector3)(v * dt);
                if (angularVelocity != 0f)
                {
                    transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
                }
            }
            _force = Vector2.zero;
            _torque = 0f;
        }
    }

    public class Collider2D : Behaviour
    {
        public Collider2D() { PhysicsWorld.Colliders2D.Add(this); }

        public bool isTrigger { get; set; }
        public bool usedByEffector { get; set; }
        public Vector2 offset { get; set; }
        public Vector2 center { get { return offset; } set { offset = value; } }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        /// <summary>
        /// In this stub the point is tested against the collider's axis-aligned box, ignoring z.
        /// Unity tests the actual shape.
        /// </summary>
        public bool OverlapPoint(Vector2 p) { Bounds b = bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
        public bool IsTouching(Collider2D other) { return PhysicsWorld.Overlap2D(this, other); }

        internal Bounds Box(Vector2 size)
        {
            Bounds b = new Bounds(transform.TransformPoint(offset), Vector3.zero);
            for (int i = 0; i < 4; i++)
            {
                b.Encapsulate(transform.TransformPoint(offset + new Vector2(size.x * ((i & 1) - 0.5f), size.y * ((i >> 1) - 0.5f))));
            }
            return b;
        }

        /// <summary>
        /// This stub's base cast, kept by the box, circle and polygon colliders, hits the world
        /// bounding box and sets the normal to point back along the ray. Unity hits the real shape
        /// and returns its surface normal.
        /// </summary>
        internal virtual bool Cast(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
        {
            normal = -dir;
            return PhysicsWorld.RayBox(new Vector3(origin.x, origin.y, bounds.center.z), dir, bounds, out distance);
        }

        internal override void OnAdded()
        {
            Renderer r = GetComponent<Renderer>();
            if (r != null)
            {
                Bounds b = r.bounds;
                FitTo(transform.InverseTransformPoint(b.center), transform.InverseTransformVector(b.size));
            }
        }

        internal virtual void FitTo(Vector2 center, Vector2 size) { }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds { get { return Box(size); } }
        internal override void FitTo(Vector2 c, Vector2 s) { offset = c; size = new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
    }

    /// <summary>
    /// This stub has no Cast override, so rays and point tests hit the square around the circle. A
    /// ray can therefore hit a corner that Unity's circle would miss.
    /// </summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(offset), new Vector3(2f, 2f, 0f) * radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y))); } }
        internal override void FitTo(Vector2 c, Vector2 s) { offset = c; radius = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)) / 2f; }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        public int pointCount { get { return points.Length; } }
        public void Reset() { points = new[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) }; offset = Vector2.zero; }
        public int edgeCount { get { return Math.Max(0, points.Length - 1); } }

        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(points[0] + offset), Vector3.zero);
                foreach (Vector2 p in points)
                {
                    b.Encapsulate(transform.TransformPoint(p + offset));
                }
                return b;
            }
        }

        internal override bool Cast(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
        {
            distance = Mathf.Infinity;
            normal = Vector2.zero;
            for (int i = 0; i + 1 < points.Length; i++)
            {
                Vector2 a = transform.TransformPoint(points[i] + offset), b = transform.TransformPoint(points[i + 1] + offset);
                Vector2 e = b - a;
                float den = dir.x * e.y - dir.y * e.x;
                if (Mathf.Abs(den) < 1E-9f)
                {
                    continue;
                }
                Vector2 ao = a - origin;
                float t = (ao.x * e.y - ao.y * e.x) / den, u = (ao.x * dir.y - ao.y * dir.x) / den;
                if (t >= 0f && u >= 0f && u <= 1f && t < distance)
                {
                    distance = t;
                    normal = new Vector2(-e.y, e.x).normalized;
                    if (Vector2.Dot(normal, dir) > 0f)
                    {
                        normal = -normal;
                    }
                }
            }
            return distance < Mathf.Infinity;
        }
    }

    /// <summary>
    /// This stub also has no Cast override, so queries test the box around all its paths, not the
    /// polygon itself.
    /// </summary>
    public class PolygonCollider2D : Collider2D
    {
        readonly List<Vector2[]> _paths = new List<Vector2[]> { new Vector2[0] };

        public Vector2[] points { get { return _paths[0]; } set { _paths[0] = value; } }
        public int pathCount { get { return _paths.Count; } set { while (_paths.Count < value) { _paths.Add(new Vector2[0]); } _paths.RemoveRange(value, _paths.Count - value); } }
        public Vector2[] GetPath(int index) { return _paths[index]; }
        public void SetPath(int index, Vector2[] path) { _paths[index] = path; }

        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.position, Vector3.zero);
                bool first = true;
                foreach (Vector2[] path in _paths)
                {
                    foreach (Vector2 p in path)
                    {
                        Vector3 w = transform.TransformPoint(p + offset);
                        b = first ? new Bounds(w, Vector3.zero) : b;
                        b.Encapsulate(w);
                        first = false;
                    }
                }
                return b;
            }
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get { return point; } }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public Transform transform { get { return collider.transform; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Vector2 relativeVelocity { get; internal set; }
        /// <summary>
        /// This stub always returns true, unlike Unity, where an effector can turn a contact off.
        /// </summary>
        public bool enabled { get { return true; } }
        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        public static bool raycastsHitTriggers { get { return queriesHitTriggers; } set { queriesHitTriggers = value; } }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask, minDepth, maxDepth);
            return all.Length > 0 ? all[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in PhysicsWorld.Live(PhysicsWorld.Colliders2D, layerMask))
            {
                float d;
                Vector2 n;
                float z = c.transform.position.z;
                if ((queriesHitTriggers || !c.isTrigger) && z >= minDepth && z <= maxDepth && c.Cast(origin, dir, out d, out n) && d <= distance && (queriesStartInColliders || d > 0f))
                {
                    hits.Add(new RaycastHit2D { point = origin + dir * d, normal = n, distance = d, fraction = distance < Mathf.Infinity ? d / distance : 0f, collider = c });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Live(PhysicsWorld.Colliders2D, layerMask).Find(c => c.OverlapPoint(point));
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Live(PhysicsWorld.Colliders2D, layerMask).FindAll(c => c.OverlapPoint(point)).ToArray();
        }

        /// <summary>
        /// In this stub, the circle is tested as a square of side 2 * radius against each
        /// collider's box, so corners count. Unity tests the real circle.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Bounds s = new Bounds(point, new Vector3(radius * 2f, radius * 2f, float.MaxValue));
            return PhysicsWorld.Live(PhysicsWorld.Colliders2D, layerMask).FindAll(c => PhysicsWorld.Overlap2D(c.bounds, s)).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true) { PhysicsWorld.Ignore(a, b, ignore); }
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { PhysicsWorld.IgnoreLayers(a, b, ignore); }
        public static bool GetIgnoreLayerCollision(int a, int b) { return PhysicsWorld.LayersIgnored(a, b); }
    }
}
