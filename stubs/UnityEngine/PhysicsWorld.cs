// Stand-in for the Unity engine: the plain physics step run each fixed update (see Physics.cs, Physics2D.cs).
// Bodies integrate; a collider under a body is tested against every other collider's world bounds; pairs that
// start, go on or stop overlapping get OnTrigger*/OnCollision* (Enter, Stay, Exit; the 2D forms for 2D colliders)
// on the MonoBehaviours of both GameObjects (and of the body's GameObject). Only 2D circles on bodies get a
// collision response (Physics2DResponse.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        internal static readonly List<Collider> Colliders = new List<Collider>();
        internal static readonly List<Rigidbody2D> Bodies2D = new List<Rigidbody2D>();
        internal static readonly List<Collider2D> Colliders2D = new List<Collider2D>();
        static readonly HashSet<(Component, Component)> _ignored = new HashSet<(Component, Component)>();
        static readonly HashSet<int> _ignoredLayers = new HashSet<int>();
        static HashSet<(Component, Component)> _touching = new HashSet<(Component, Component)>();

        internal static void Reset()
        {
            foreach (System.Collections.IList l in new System.Collections.IList[] { Bodies, Colliders, Bodies2D, Colliders2D })
            {
                l.Clear();
            }
            _ignored.Clear();
            _ignoredLayers.Clear();
            _touching.Clear();
        }

        static bool Usable(Component c)
        {
            return !c._destroyed && c._gameObject != null && !c._gameObject._asset && c._gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled);
        }

        internal static List<T> Live<T>(List<T> all, int layerMask) where T : Component
        {
            all.RemoveAll(c => c._destroyed);
            return all.FindAll(c => Usable(c) && (layerMask & (1 << c._gameObject.layer)) != 0);
        }

        static (Component, Component) Key(Component a, Component b) { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); }
        internal static void Ignore(Component a, Component b, bool ignore) { if (ignore) { _ignored.Add(Key(a, b)); } else { _ignored.Remove(Key(a, b)); } }
        internal static void IgnoreLayers(int a, int b, bool ignore) { int k = Math.Min(a, b) * 32 + Math.Max(a, b); if (ignore) { _ignoredLayers.Add(k); } else { _ignoredLayers.Remove(k); } }
        internal static bool LayersIgnored(int a, int b) { return _ignoredLayers.Contains(Math.Min(a, b) * 32 + Math.Max(a, b)); }

        internal static bool RayBox(Vector3 origin, Vector3 dir, Bounds b, out float distance)
        {
            float near = 0f, far = Mathf.Infinity;
            Vector3 min = b.min, max = b.max;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dir[i]) < 1E-9f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }

        /// <summary>
        /// Colliders count as touching when their axis-aligned world bounds overlap, unlike Unity,
        /// which tests the real shapes, so circles and slanted edges touch here sooner.
        /// </summary>
        internal static bool Overlap2D(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }

        internal static bool Overlap2D(Collider2D a, Collider2D b) { return Overlap2D(a.bounds, b.bounds); }

        internal static void Step(float dt)
        {
            foreach (Rigidbody b in Live(Bodies, -1))
            {
                b.Integrate(dt);
            }
            foreach (Rigidbody2D b in Live(Bodies2D, -1))
            {
                b.Integrate(dt);
            }
            Physics2DResponse.Resolve(Live(Colliders2D, -1));
            HashSet<(Component, Component)> now = new HashSet<(Component, Component)>();
            Contacts(Live(Colliders, -1), c => c.attachedRigidbody, c => c.bounds, (a, b) => a.bounds.Intersects(b.bounds), c => c.isTrigger, now);
            Contacts(Live(Colliders2D, -1), c => c.attachedRigidbody, c => c.bounds, Overlap2D, c => c.isTrigger, now);
            foreach ((Component, Component) pair in _touching)
            {
                if (!now.Contains(pair))
                {
                    Notify(pair.Item1, pair.Item2, "Exit");
                }
            }
            _touching = now;
        }

        static void Contacts<T>(List<T> live, Func<T, Component> body, Func<T, Bounds> bounds, Func<T, T, bool> overlap, Func<T, bool> trigger, HashSet<(Component, Component)> now) where T : Component
        {
            foreach (T a in live)
            {
                Component ba = body(a);
                if (ba == null || (ba is Rigidbody2D && !((Rigidbody2D)ba).simulated))
                {
                    continue;
                }
                foreach (T b in live)
                {
                    if (a == b || body(b) == ba || LayersIgnored(a._gameObject.layer, b._gameObject.layer))
                    {
                        continue;
                    }
                    (Component, Component) key = Key(a, b);
                    if (now.Contains(key) || _ignored.Contains(key) || !overlap(a, b))
                    {
                        continue;
                    }
                    now.Add(key);
                    Notify(key.Item1, key.Item2, _touching.Contains(key) ? "Stay" : "Enter");
                }
            }
        }

        static void Notify(Component a, Component b, string phase)
        {
            if (a._destroyed || b._destroyed)
            {
                return;
            }
            bool twoD = a is Collider2D;
            bool trigger = twoD ? ((Collider2D)a).isTrigger || ((Collider2D)b).isTrigger : ((Collider)a).isTrigger || ((Collider)b).isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + (twoD ? "2D" : "");
            Deliver(a, b, message, trigger, twoD);
            Deliver(b, a, message, trigger, twoD);
        }

        static void Deliver(Component self, Component other, string message, bool trigger, bool twoD)
        {
            object arg = other;
            if (!trigger && twoD)
            {
                Rigidbody2D ra = ((Collider2D)self).attachedRigidbody, rb = ((Collider2D)other).attachedRigidbody;
                arg = new Collision2D { collider = (Collider2D)other, otherCollider = (Collider2D)self, relativeVelocity = (rb != null ? rb.velocity : Vector2.zero) - (ra != null ? ra.velocity : Vector2.zero) };
            }
            else if (!trigger)
            {
                Rigidbody ra = ((Collider)self).attachedRigidbody, rb = ((Collider)other).attachedRigidbody;
                arg = new Collision { collider = (Collider)other, relativeVelocity = (rb != null ? rb.velocity : Vector3.zero) - (ra != null ? ra.velocity : Vector3.zero) };
            }
            Component body = twoD ? (Component)((Collider2D)self).attachedRigidbody : ((Collider)self).attachedRigidbody;
            foreach (GameObject go in body != null && body._gameObject != self._gameObject ? new[] { self._gameObject, body._gameObject } : new[] { self._gameObject })
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (c is MonoBehaviour && go.activeInHierarchy)
                    {
                        Engine.Send(c, message, arg);
                    }
                }
            }
        }
    }
}
