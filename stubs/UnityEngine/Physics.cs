// Stand-in for the Unity engine: 3D physics, plain. Rigidbodies integrate gravity, forces, torque and drag each
// fixed step (no collision response); colliders give world bounds (boxes around their shapes); raycasts test those
// bounds; trigger and collision messages come from overlapping bounds (see PhysicsWorld).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    public enum PhysicMaterialCombine { Average = 0, Minimum = 2, Multiply = 1, Maximum = 3 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }
    }

    public class Rigidbody : Component
    {
        internal Vector3 _force, _torque;

        public Rigidbody() { PhysicsWorld.Bodies.Add(this); }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation { get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; } set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; } }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public float maxAngularVelocity { get; set; } = 7f;
        public float sleepThreshold { get; set; } = 0.005f;
        public int solverIterationCount { get; set; } = 6;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: _force += f; break;
                case ForceMode.Acceleration: _force += f * mass; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(f), mode); }

        /// <summary>
        /// In this stub, the Acceleration and Impulse modes scale torque by mass, and Integrate
        /// divides torque by mass too. Unity uses the inertia tensor, which this stub only stores.
        /// </summary>
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: _torque += t; break;
                case ForceMode.Acceleration: _torque += t * mass; break;
                case ForceMode.Impulse: angularVelocity += t / mass; break;
                default: angularVelocity += t; break;
            }
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(t), mode); }

        public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, f), mode);
        }

        /// <summary>
        /// In this stub, upwards is added to the push direction, while Unity moves the apparent
        /// explosion point down by that amount. Only a push through the centre of mass is given,
        /// with no torque.
        /// </summary>
        public void AddExplosionForce(float force, Vector3 at, float radius, float upwards = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = worldCenterOfMass - at;
            if (d.magnitude <= radius)
            {
                AddForce((d.normalized + Vector3.up * upwards) * force * (1f - d.magnitude / radius), mode);
            }
        }

        public Vector3 GetPointVelocity(Vector3 p) { return velocity + Vector3.Cross(angularVelocity, p - worldCenterOfMass); }
        public void MovePosition(Vector3 p) { position = p; }
        public void MoveRotation(Quaternion q) { rotation = q; }
        public void Sleep() { velocity = angularVelocity = Vector3.zero; }
        /// <summary>
        /// WakeUp and SetDensity do nothing in this stub; Unity wakes the body, or recomputes its
        /// mass from the density and its colliders.
        /// </summary>
        public void WakeUp() { }
        /// <summary>
        /// This test uses a fixed speed cutoff and ignores sleepThreshold, while Unity decides
        /// sleep from the body's energy against that threshold.
        /// </summary>
        public bool IsSleeping() { return velocity.sqrMagnitude < 1E-8f && angularVelocity.sqrMagnitude < 1E-8f; }
        public void SetDensity(float density) { }

        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                Vector3 v = velocity + ((useGravity ? Physics.gravity : Vector3.zero) + _force / mass) * dt;
                v *= 1f / (1f + drag * dt);
                Vector3 w = (angularVelocity + _torque / mass * dt) * (1f / (1f + angularDrag * dt));
                w = Vector3.ClampMagnitude(w, maxAngularVelocity);
                RigidbodyConstraints c = constraints;
                v = new Vector3((c & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : v.x, (c & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : v.y, (c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : v.z);
                w = new Vector3((c & RigidbodyConstraints.FreezeRotationX) != 0 ? 0f : w.x, (c & RigidbodyConstraints.FreezeRotationY) != 0 ? 0f : w.y, (c & RigidbodyConstraints.FreezeRotationZ) != 0 ? 0f : w.z);
                velocity = v;
                angularVelocity = w;
                transform.position += v * dt;
                if (w.sqrMagnitude > 0f)
                {
                    transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
                }
            }
            _force = _torque = Vector3.zero;
        }
    }

    public class Collider : Behaviour
    {
        public Collider() { PhysicsWorld.Colliders.Add(this); }

        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get { return material; } set { material = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Vector3 ClosestPointOnBounds(Vector3 p) { Bounds b = bounds; return Vector3.Max(b.min, Vector3.Min(b.max, p)); }

        /// <summary>
        /// This stub tests the ray only against the collider's bounding box and reports a normal
        /// that points back along the ray. Unity tests the real shape and returns the surface
        /// normal there.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            float d;
            if (!PhysicsWorld.RayBox(ray.origin, ray.direction, bounds, out d) || d > maxDistance)
            {
                return false;
            }
            hit = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this, normal = -ray.direction };
            return true;
        }

        internal Bounds Box(Vector3 center, Vector3 size)
        {
            Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, ((i >> 1) & 1) * 2 - 1, ((i >> 2) & 1) * 2 - 1))));
            }
            return b;
        }

        internal override void OnAdded()
        {
            Renderer r = GetComponent<Renderer>();
            if (r != null)
            {
                Bounds b = r.bounds;
                FitTo(new Bounds(transform.InverseTransformPoint(b.center), transform.InverseTransformVector(b.size)));
            }
        }

        internal virtual void FitTo(Bounds local) { }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return Box(center, size); } }
        internal override void FitTo(Bounds local) { center = local.center; size = new Vector3(Mathf.Abs(local.size.x), Mathf.Abs(local.size.y), Mathf.Abs(local.size.z)); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), Vector3.one * 2f * radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public override Bounds bounds { get { Vector3 s = Vector3.one * radius * 2f; s[direction] = Mathf.Max(height, radius * 2f); return Box(center, s); } }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public override Bounds bounds { get { return sharedMesh == null ? base.bounds : Box(sharedMesh.bounds.center, sharedMesh.bounds.size); } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public Transform transform { get { return collider.transform; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static float bounceThreshold { get; set; } = 2f;
        public static int solverIterationCount { get; set; } = 6;

        public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(origin, direction, out h, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers) { RaycastHit h; return Raycast(origin, direction, out h, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask); }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { RaycastHit h; return Raycast(ray, out h, maxDistance, layerMask); }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
            hit = all.Length > 0 ? all[0] : new RaycastHit();
            return all.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return RaycastAll(new Ray(origin, direction), maxDistance, layerMask); }

        /// <summary>
        /// In this stub the hits are sorted nearest first, while Unity gives RaycastAll results in
        /// no set order. Triggers are never filtered out here, whatever the query settings.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in PhysicsWorld.Live(PhysicsWorld.Colliders, layerMask))
            {
                RaycastHit h;
                if (c.Raycast(ray, out h, maxDistance))
                {
                    hits.Add(h);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>
        /// In this stub, the sphere is tested as a cube of side 2 * radius against each collider's
        /// box, so a collider near a cube corner counts even though it lies outside the sphere.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            Bounds s = new Bounds(position, Vector3.one * radius * 2f);
            return PhysicsWorld.Live(PhysicsWorld.Colliders, layerMask).FindAll(c => c.bounds.Intersects(s)).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) { return OverlapSphere(position, radius, layerMask).Length > 0; }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { PhysicsWorld.Ignore(a, b, ignore); }
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { PhysicsWorld.IgnoreLayers(a, b, ignore); }
        public static bool GetIgnoreLayerCollision(int a, int b) { return PhysicsWorld.LayersIgnored(a, b); }
    }
}
