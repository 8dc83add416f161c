// Stand-in for the Unity engine (UnityEngine): plain 2D physics. Dynamic bodies fall under gravity; there is no
// collision response. Colliders answer overlap and point queries, and collision messages go to both objects
// while two solid colliders overlap and one of them has a dynamic body.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public float mass = 1f;
        public bool isKinematic;
        public bool simulated = true;
        public Vector2 velocity;
        public float angularVelocity;

        public Vector2 position { get { return transform.position; } set { transform.position = value; } }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0, 0, value); }
        }

        internal bool IsDynamic { get { return simulated && !isKinematic && gameObject.activeInHierarchy; } }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }

    public struct ContactFilter2D
    {
        public LayerMask layerMask;
        public bool useLayerMask;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public sealed class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject { get { return collider.gameObject; } }
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal bool IsLive
        {
            get
            {
                var rb = attachedRigidbody;
                return enabled && gameObject.activeInHierarchy && !destroyed && (rb == null || rb.simulated);
            }
        }

        internal Vector2 Center { get { return transform.TransformPoint(offset); } }

        internal abstract bool Contains(Vector2 p);

        /// <summary>Counts the colliders that overlap this one on the filter's layers, filling results up to its length.</summary>
        public int OverlapCollider(ContactFilter2D filter, Collider2D[] results)
        {
            var count = 0;
            foreach (var other in Physics2D.Colliders())
            {
                if (other == this || other.isTrigger) continue;
                if (filter.useLayerMask && (filter.layerMask.value & (1 << other.gameObject.layer)) == 0) continue;
                if (!Physics2D.Overlap(this, other)) continue;
                if (count < results.Length) results[count] = other;
                count++;
            }

            return Math.Min(count, results.Length);
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        internal override bool Contains(Vector2 p) { return (p - Center).magnitude <= WorldRadius; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal Vector2 HalfExtents { get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) * 0.5f; } }
        internal float Angle { get { return transform.eulerAngles.z * Mathf.Deg2Rad; } }

        internal Vector2 ToLocal(Vector2 p)
        {
            var d = p - Center;
            float c = Mathf.Cos(-Angle), s = Mathf.Sin(-Angle);
            return new Vector2(d.x * c - d.y * s, d.x * s + d.y * c);
        }

        internal override bool Contains(Vector2 p)
        {
            var l = ToLocal(p);
            var h = HalfExtents;
            return Math.Abs(l.x) <= h.x && Math.Abs(l.y) <= h.y;
        }

        internal Vector2[] Corners()
        {
            var h = HalfExtents;
            float c = Mathf.Cos(Angle), s = Mathf.Sin(Angle);
            var center = Center;
            return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }
                .Select(p => center + new Vector2(p.x * c - p.y * s, p.x * s + p.y * c)).ToArray();
        }
    }

    /// <summary>
    /// Holds only an anchor and nothing joins the two bodies, while Unity's FixedJoint2D keeps them
    /// fixed to each other.
    /// </summary>
    public sealed class FixedJoint2D : Component
    {
        public Vector2 connectedAnchor;
    }

    public static class Physics2D
    {
        private static readonly Vector2 gravity = new Vector2(0, -9.81f);

        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static IEnumerable<Collider2D> Colliders() { return Host.components.OfType<Collider2D>().Where(c => c.IsLive).ToList(); }

        /// <summary>With a zero direction: the collider under the point, the most recently made first.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored, so any ray finds only a collider under the origin, while
            // Unity casts along the direction.
            var hit = Colliders().LastOrDefault(c => c.Contains(origin));
            return new RaycastHit2D { collider = hit, point = origin };
        }

        internal static void Step(float dt)
        {
            foreach (var rb in Host.components.OfType<Rigidbody2D>().ToList())
            {
                if (!rb.IsDynamic) continue;
                // Only gravity changes the velocity, and mass is never read; there is no gravity
                // scale or drag as in Unity's Rigidbody2D.
                rb.velocity += gravity * dt;
                rb.position += rb.velocity * dt;
                if (rb.angularVelocity != 0) rb.rotation += rb.angularVelocity * dt;
            }

            // Trigger colliders are left out, so no OnTriggerEnter2D or other trigger message is
            // ever sent here, unlike Unity.
            var solid = Colliders().Where(c => !c.isTrigger).ToList();
            var listeners = solid.Where(c => c.GetComponents<MonoBehaviour>().Any(b => Host.Handles(b, "OnCollisionEnter2D") || Host.Handles(b, "OnCollisionStay2D"))).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in listeners)
            {
                foreach (var b in solid)
                {
                    if (a == b) continue;
                    var ra = a.attachedRigidbody;
                    var rb = b.attachedRigidbody;
                    if (ra != null && ra == rb) continue;
                    if (!(ra != null && ra.IsDynamic) && !(rb != null && rb.IsDynamic)) continue;
                    var key = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    if (now.Contains(key) || !Overlap(a, b)) continue;
                    now.Add(key);
                }
            }

            foreach (var pair in now)
            {
                var message = contacts.Contains(pair) ? "OnCollisionStay2D" : "OnCollisionEnter2D";
                // Gives one contact point, midway between the two centres, while Unity reports the
                // actual points of contact.
                var point = (pair.Item1.Center + pair.Item2.Center) * 0.5f;
                Notify(pair.Item1, pair.Item2, message, point);
                Notify(pair.Item2, pair.Item1, message, point);
            }

            // Pairs that stopped overlapping are dropped without an OnCollisionExit2D message,
            // which Unity would send.
            contacts.Clear();
            contacts.UnionWith(now);
        }

        private static void Notify(Collider2D self, Collider2D other, string message, Vector2 point)
        {
            if (!self.gameObject.activeInHierarchy) return;
            var collision = new Collision2D { collider = other, contacts = new[] { new ContactPoint2D { point = point } } };
            foreach (var b in self.GetComponents<MonoBehaviour>())
            {
                if (b.live && !b.pendingDestroy) Host.Send(b, message, collision);
            }
        }

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb) return (ca.Center - cb.Center).magnitude <= ca.WorldRadius + cb.WorldRadius;
            if (a is BoxCollider2D && b is CircleCollider2D) return Overlap(b, a);
            if (a is CircleCollider2D c && b is BoxCollider2D box)
            {
                var l = box.ToLocal(c.Center);
                var h = box.HalfExtents;
                var closest = new Vector2(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y));
                return (l - closest).magnitude <= c.WorldRadius;
            }

            var p = ((BoxCollider2D)a).Corners();
            var q = ((BoxCollider2D)b).Corners();
            foreach (var poly in new[] { p, q })
            {
                for (var i = 0; i < 4; i++)
                {
                    var edge = poly[(i + 1) % 4] - poly[i];
                    var axis = new Vector2(-edge.y, edge.x);
                    float pMin = p.Min(v => Dot(v, axis)), pMax = p.Max(v => Dot(v, axis));
                    float qMin = q.Min(v => Dot(v, axis)), qMax = q.Max(v => Dot(v, axis));
                    if (pMax < qMin || qMax < pMin) return false;
                }
            }

            return true;
        }

        private static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
    }
}
