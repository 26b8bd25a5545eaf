// Stand-in for the Unity engine: the plain 2D collision response run each fixed step after the bodies move. A circle
// collider on a dynamic body is pushed out of the solid 2D colliders it overlaps (circles by their radius, the others
// by their world box) and loses the velocity going into them, kept times the materials' bounciness (0 without one).
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Physics2DResponse
    {
        internal static void Resolve(List<Collider2D> live)
        {
            foreach (Collider2D a in live)
            {
                Rigidbody2D body = a.attachedRigidbody;
                if (!(a is CircleCollider2D) || a.isTrigger || !Moves(body))
                {
                    continue;
                }
                foreach (Collider2D b in live)
                {
                    Rigidbody2D other = b.attachedRigidbody;
                    if (b.isTrigger || other == body || PhysicsWorld.LayersIgnored(a.gameObject.layer, b.gameObject.layer))
                    {
                        continue;
                    }
                    Bounds box = b.bounds;
                    Vector2 c = a.bounds.center;
                    Vector2 p = b is CircleCollider2D ? (Vector2)box.center : new Vector2(Mathf.Clamp(c.x, box.min.x, box.max.x), Mathf.Clamp(c.y, box.min.y, box.max.y));
                    Vector2 d = c - p;
                    float dist = d.magnitude;
                    Vector2 n = dist > 1E-5f ? d / dist : Vector2.up;
                    float depth = a.bounds.extents.x + (b is CircleCollider2D ? box.extents.x : 0f) - dist;
                    if (depth <= 0f)
                    {
                        continue;
                    }
                    float share = Moves(other) ? 0.5f : 1f;
                    body.transform.position += (Vector3)(n * depth * share);
                    Vector2 relative = body.velocity - (other != null ? other.velocity : Vector2.zero);
                    float into = Vector2.Dot(relative, n);
                    Vector2 impulse = into < 0f ? n * (-(1f + Mathf.Max(Bounce(a, body), Bounce(b, other))) * into * share) : Vector2.zero;
                    body.velocity += impulse;
                    if (share < 1f)
                    {
                        other.transform.position -= (Vector3)(n * depth * share);
                        other.velocity -= impulse;
                    }
                }
            }
        }

        static bool Moves(Rigidbody2D body)
        {
            return body != null && !body.isKinematic && body.simulated;
        }

        static float Bounce(Collider2D c, Rigidbody2D body)
        {
            PhysicsMaterial2D m = c.sharedMaterial ?? (body != null ? body.sharedMaterial : null);
            return m != null ? m.bounciness : 0f;
        }
    }
}
