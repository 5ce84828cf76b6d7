// Stand-in for Unity's physics (UnityEngine): plain 2D bodies that move under gravity and forces
// each fixed step, with a plain collision response: enabled, non-trigger circles and boxes that
// overlap, one of them on a body that is not kinematic, are pushed apart along the contact normal
// (shared between two bodies; a body against a collider without one takes all of it), and each body
// loses the part of its velocity that goes into the contact. A circle exactly on top of another
// rolls off to one side. Box against box is not resolved. Also circle and box colliders for point
// tests, line casts and ray casts, trigger and collision messages (solid colliders within Unity's
// default contact offset count as touching), and the 3D BoxCollider that mouse messages see.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        public float mass = 1;
        /// <summary>Linear drag, as a scene sets it on a body: 0 keeps the velocity, more slows it.</summary>
        public float drag;
        public Vector2 velocity;
        public RigidbodyConstraints2D constraints;
        public CollisionDetectionMode2D collisionDetectionMode;
        public bool freezeRotation;
        internal Vector2 force, impulse;
        bool kinematic;

        /// <summary>A kinematic body is held still: gravity and forces leave it where it is.</summary>
        public bool isKinematic
        {
            get => kinematic;
            set { kinematic = value; if (value) velocity = Vector2.zero; }
        }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) impulse += f; else force += f;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        static uint made;
        readonly uint id = ++made;
        /// <summary>Which way this circle rolls off one it is balanced on: 1 right, -1 left, mixed
        /// from the order the colliders were made in.</summary>
        internal int RollSide => id * 2654435761u >> 31 == 0 ? 1 : -1;
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D rb) return rb;
                return null;
            }
        }

        public bool OverlapPoint(Vector2 point) => Shape().Contains(point);

        internal abstract Shape Shape();
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Shape Shape()
        {
            var s = transform.lossyScale;
            return new Shape { circle = true, center = transform.TransformPoint(offset), radius = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Shape Shape()
        {
            var s = transform.lossyScale;
            return new Shape { center = transform.TransformPoint(offset), half = new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2) };
        }
    }

    /// <summary>A collider's world shape: a circle, or a box that ignores rotation.</summary>
    struct Shape
    {
        internal bool circle;
        internal Vector2 center, half;
        internal float radius;

        internal bool Contains(Vector2 p)
        {
            var d = p - center;
            return circle ? d.sqrMagnitude <= radius * radius : Math.Abs(d.x) <= half.x && Math.Abs(d.y) <= half.y;
        }

        /// <summary>Whether the shapes overlap, or come closer than margin.</summary>
        internal bool Overlaps(Shape o, float margin = 0)
        {
            if (circle && o.circle) return (center - o.center).magnitude < radius + o.radius + margin;
            if (!circle && !o.circle)
                return Math.Abs(center.x - o.center.x) < half.x + o.half.x + margin && Math.Abs(center.y - o.center.y) < half.y + o.half.y + margin;
            var (c, b) = circle ? (this, o) : (o, this);
            var nearest = new Vector2(Mathf.Clamp(c.center.x, b.center.x - b.half.x, b.center.x + b.half.x),
                                      Mathf.Clamp(c.center.y, b.center.y - b.half.y, b.center.y + b.half.y));
            return (nearest - c.center).magnitude < c.radius + margin;
        }

        /// <summary>How far this shape must move against the normal (unit, pointing from this shape to
        /// the other) to stop overlapping the other; false when they don't overlap or are both boxes.
        /// A circle balanced exactly on top of another rolls off towards side (1 right, -1 left).</summary>
        internal bool Contact(Shape o, int side, out Vector2 normal, out float depth)
        {
            normal = Vector2.zero;
            depth = 0;
            if (!circle && !o.circle) return false;
            if (!circle)
            {
                bool hit = o.Contact(this, side, out normal, out depth);
                normal = -normal;
                return hit;
            }
            Vector2 d;
            float reach;
            if (o.circle)
            {
                d = o.center - center;
                // Exactly on top of another, a circle does not stay balanced: it rolls off to a side.
                if (Math.Abs(d.x) < 1e-4f) d.x = (d.y >= 0 ? side : -side) * Math.Max(0.1f * Math.Abs(d.y), 1e-3f);
                reach = radius + o.radius;
            }
            else
            {
                var local = center - o.center;
                if (Math.Abs(local.x) < o.half.x && Math.Abs(local.y) < o.half.y)
                {
                    // The centre is inside the box: out through the nearest face.
                    float outX = o.half.x - Math.Abs(local.x), outY = o.half.y - Math.Abs(local.y);
                    normal = outX < outY ? new Vector2(local.x < 0 ? 1 : -1, 0) : new Vector2(0, local.y < 0 ? 1 : -1);
                    depth = Math.Min(outX, outY) + radius;
                    return true;
                }
                d = new Vector2(Mathf.Clamp(center.x, o.center.x - o.half.x, o.center.x + o.half.x),
                                Mathf.Clamp(center.y, o.center.y - o.half.y, o.center.y + o.half.y)) - center;
                reach = radius;
            }
            float distance = d.magnitude;
            if (distance >= reach) return false;
            normal = d / distance;
            depth = reach - distance;
            return true;
        }

        /// <summary>The fraction of the segment where it first meets the shape; 0 when it starts
        /// inside, null when it misses.</summary>
        internal float? Enter(Vector2 from, Vector2 to)
        {
            if (Contains(from)) return 0;
            var d = to - from;
            if (circle)
            {
                var f = from - center;
                float a = d.sqrMagnitude, b = 2 * (f.x * d.x + f.y * d.y), c = f.sqrMagnitude - radius * radius;
                float disc = b * b - 4 * a * c;
                if (a == 0 || disc < 0) return null;
                float t = (-b - (float)Math.Sqrt(disc)) / (2 * a);
                return t >= 0 && t <= 1 ? t : (float?)null;
            }
            float tMin = 0, tMax = 1;
            if (!Slab(from.x, d.x, center.x - half.x, center.x + half.x, ref tMin, ref tMax)) return null;
            if (!Slab(from.y, d.y, center.y - half.y, center.y + half.y, ref tMin, ref tMax)) return null;
            return tMin;
        }

        static bool Slab(float p, float d, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(d) < 1e-9f) return p >= min && p <= max;
            float t1 = (min - p) / d, t2 = (max - p) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float fraction, distance;
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody2D rigidbody => collider ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other, Collider2D self) { collider = other; otherCollider = self; }
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        internal static List<Collider2D> Colliders() =>
            Runtime.SceneObjects
                .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled && !c.destroyed).ToList();

        /// <summary>The first enabled collider along the segment; its collider is null when none is met.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end)
        {
            RaycastHit2D best = default;
            float bestT = float.MaxValue;
            foreach (var c in Colliders())
            {
                var t = c.Shape().Enter(start, end);
                if (t.HasValue && t.Value < bestT)
                {
                    bestT = t.Value;
                    best = new RaycastHit2D { collider = c, fraction = t.Value, point = start + (end - start) * t.Value, distance = (end - start).magnitude * t.Value };
                }
            }
            return best;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            float length = float.IsInfinity(distance) ? 1e6f : distance;
            return Linecast(origin, origin + direction.normalized * length);
        }

        internal static void Step(float dt)
        {
            foreach (var rb in Runtime.SceneObjects
                         .SelectMany(g => g.components.OfType<Rigidbody2D>()).Where(r => !r.destroyed).ToList())
            {
                if (!rb.isKinematic)
                {
                    var v = Free(rb, (rb.velocity + (gravity + rb.force / rb.mass) * dt + rb.impulse / rb.mass) / (1 + dt * rb.drag));
                    rb.velocity = v;
                    var p = rb.transform.position;
                    rb.transform.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z);
                }
                rb.force = rb.impulse = Vector2.zero;
            }

            var colliders = Colliders();
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Solid colliders that the response has just pushed apart stay in contact.
                    if ((ra == null && rb == null) || ra == rb || !a.Shape().Overlaps(b.Shape(), trigger ? 0 : ContactOffset)) continue;
                    now[(a, b)] = trigger;
                    Notify(a, b, trigger, contacts.ContainsKey((a, b)) ? "Stay2D" : "Enter2D");
                }
            }
            foreach (var gone in contacts.Where(p => !now.ContainsKey(p.Key)).ToList())
                if (Runtime.Live(gone.Key.Item1) && Runtime.Live(gone.Key.Item2)) Notify(gone.Key.Item1, gone.Key.Item2, gone.Value, "Exit2D");
            contacts = now;
            var solid = Colliders().Where(c => !c.isTrigger).ToList();
            var bodies = solid.Select(c => c.attachedRigidbody).ToArray();
            for (int pass = 0; pass < ResolvePasses; pass++) Resolve(solid, bodies);
        }

        /// <summary>How close two solid colliders count as touching, as Unity's default contact offset.</summary>
        const float ContactOffset = 0.01f;

        /// <summary>Passes of the collision response in each fixed step.</summary>
        const int ResolvePasses = 4;

        static bool Moves(Rigidbody2D rb) => rb != null && !rb.isKinematic;

        /// <summary>The motion left once the body's frozen axes are taken out.</summary>
        static Vector2 Free(Rigidbody2D rb, Vector2 motion)
        {
            if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) motion.x = 0;
            if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) motion.y = 0;
            return motion;
        }

        /// <summary>Pushes apart the solid colliders that overlap and takes from each body the part
        /// of its velocity that goes into the contact; bodies[i] is solid[i]'s body.</summary>
        static void Resolve(List<Collider2D> solid, Rigidbody2D[] bodies)
        {
            for (int i = 0; i < solid.Count; i++)
            {
                for (int j = i + 1; j < solid.Count; j++)
                {
                    Collider2D a = solid[i], b = solid[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    bool moveA = Moves(ra), moveB = Moves(rb);
                    if (ra == rb || !moveA && !moveB) continue;
                    var sa = a.Shape();
                    var sb = b.Shape();
                    var upper = sb.center.y >= sa.center.y ? b : a;
                    if (!sa.Contact(sb, upper.RollSide, out var normal, out var depth)) continue;
                    float share = moveA && moveB ? 0.5f : 1;
                    if (moveA) Push(ra, -normal, depth * share);
                    if (moveB) Push(rb, normal, depth * share);
                }
            }
        }

        static void Push(Rigidbody2D rb, Vector2 direction, float distance)
        {
            var move = Free(rb, direction * distance);
            var p = rb.transform.position;
            rb.transform.position = new Vector3(p.x + move.x, p.y + move.y, p.z);
            float into = rb.velocity.x * direction.x + rb.velocity.y * direction.y;
            if (into < 0) rb.velocity -= direction * into;
        }

        static void Notify(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            if (trigger)
            {
                Runtime.Send(a.gameObject, "OnTrigger" + phase, b, false);
                Runtime.Send(b.gameObject, "OnTrigger" + phase, a, false);
            }
            else
            {
                Runtime.Send(a.gameObject, "OnCollision" + phase, new Collision2D(b, a), false);
                Runtime.Send(b.gameObject, "OnCollision" + phase, new Collision2D(a, b), false);
            }
        }

        internal static void Forget() => contacts.Clear();

        /// <summary>The collider that mouse messages go to: the nearest to the camera (lowest z) of
        /// the enabled 2D colliders and 3D boxes under the point, the later made on a tie.</summary>
        internal static Component Topmost(Vector3 point)
        {
            Component best = null;
            float bestZ = float.MaxValue;
            foreach (var g in Runtime.SceneObjects)
            {
                foreach (var c in g.components)
                {
                    bool hit = c is Collider2D c2 && c2.enabled && !c2.destroyed && c2.OverlapPoint(point)
                               || c is BoxCollider box && box.enabled && !box.destroyed && box.Contains(point);
                    if (hit && c.transform.position.z <= bestZ)
                    {
                        best = c;
                        bestZ = c.transform.position.z;
                    }
                }
            }
            return best;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        internal bool Contains(Vector2 p)
        {
            var c = transform.TransformPoint(center);
            var s = transform.lossyScale;
            return Math.Abs(p.x - c.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(p.y - c.y) <= Math.Abs(size.y * s.y) / 2;
        }
    }
}
