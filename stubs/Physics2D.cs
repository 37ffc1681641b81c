// Stand-in for Unity's API: 2D physics (box colliders, rigidbodies, overlap and ray queries, a simple step with contact messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    /// <summary>
    /// Unity's version of this enum also has FreezePosition and FreezeAll, which this stub does not
    /// define.
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
    }

    /// <summary>
    /// Unity also has a Static body type, which this stub lacks, so every body here is either
    /// dynamic or kinematic.
    /// </summary>
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1 }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>World-space axis-aligned box of this collider.</summary>
        internal virtual void GetBox(out Vector2 min, out Vector2 max)
        {
            Vector2 c = (Vector2)transform.position + offset;
            min = c;
            max = c;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override void GetBox(out Vector2 min, out Vector2 max)
        {
            // The box ignores the transform's rotation and scale, while a Unity BoxCollider2D
            // turns and scales with its transform.
            Vector2 c = (Vector2)transform.position + offset;
            Vector2 half = new Vector2(Math.Abs(size.x), Math.Abs(size.y)) * 0.5f;
            min = c - half;
            max = c + half;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        /// <summary>Degrees per second.</summary>
        public float angularVelocity { get; set; }

        public RigidbodyConstraints2D constraints { get; set; }
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public float mass { get; set; } = 1f;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // In Force mode the velocity changes at once, scaled by fixedDeltaTime, whereas Unity
            // accumulates the force and applies it during the next physics step.
            if (bodyType != RigidbodyType2D.Dynamic) return;
            float m = mass > 0f ? mass : 1f;
            if (mode == ForceMode2D.Impulse) velocity += force / m;
            else velocity += force / m * Time.fixedDeltaTime;
        }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D collider)
        {
            this.collider = collider;
        }

        /// <summary>The collider of the other side.</summary>
        public Collider2D collider { get; private set; }

        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.gameObject.transform; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }

    public static class Physics2D
    {
        /// <summary>Extra margin within which two solid boxes count as touching.</summary>
        const float ContactMargin = 0.02f;

        /// <summary>Two colliders, compared by identity (a destroyed collider stays distinct from another).</summary>
        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D a, b;
            public Pair(Collider2D x, Collider2D y)
            {
                if (x.GetInstanceID() <= y.GetInstanceID()) { a = x; b = y; }
                else { a = y; b = x; }
            }
            public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
            public override bool Equals(object o) { return o is Pair p && Equals(p); }
            public override int GetHashCode() { return HashCode.Combine(a.GetInstanceID(), b.GetInstanceID()); }
        }

        // Pairs in contact after the last step, in the order they began.
        static readonly List<Pair> triggerPairs = new List<Pair>();
        static readonly List<Pair> collisionPairs = new List<Pair>();

        public static bool queriesHitTriggers { get; set; } = true;

        static bool InMask(Collider2D c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

        /// <summary>Enabled colliders on active objects.</summary>
        static List<Collider2D> LiveColliders()
        {
            List<Collider2D> live = Host.Live<Collider2D>();
            live.RemoveAll(c => !c.enabled);
            return live;
        }

        static bool Overlaps(Vector2 aMin, Vector2 aMax, Vector2 bMin, Vector2 bMax, float margin)
        {
            return aMin.x - margin < bMax.x && bMin.x - margin < aMax.x && aMin.y - margin < bMax.y && bMin.y - margin < aMax.y;
        }

        /// <summary>
        /// The angle argument is ignored, so the query box is always axis-aligned, unlike Unity,
        /// which rotates it. The default mask of -1 also takes in every layer, where Unity's
        /// default leaves out the Ignore Raycast layer.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = -1)
        {
            Vector2 half = new Vector2(Math.Abs(size.x), Math.Abs(size.y)) * 0.5f;
            Vector2 qMin = point - half, qMax = point + half;
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in LiveColliders())
            {
                if (!InMask(c, layerMask) || (c.isTrigger && !queriesHitTriggers)) continue;
                c.GetBox(out Vector2 min, out Vector2 max);
                if (max.x - min.x <= 0f || max.y - min.y <= 0f) continue;
                if (Overlaps(qMin, qMax, min, max, 0f)) found.Add(c);
            }
            return found.ToArray();
        }

        /// <summary>
        /// As with OverlapBoxAll, the default mask of -1 includes every layer, where Unity's
        /// default leaves out the Ignore Raycast layer.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            if (direction.sqrMagnitude == 0f) return hits.ToArray();
            Vector2 d = direction.normalized;
            if (distance < 0f) distance = 0f;
            foreach (Collider2D c in LiveColliders())
            {
                if (!InMask(c, layerMask) || (c.isTrigger && !queriesHitTriggers)) continue;
                c.GetBox(out Vector2 min, out Vector2 max);
                if (RayBox(origin, d, min, max, out float t) && t <= distance)
                {
                    hits.Add(new RaycastHit2D
                    {
                        collider = c,
                        point = origin + d * t,
                        distance = t,
                    });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>Slab test: entry distance along a unit ray; an origin inside the box hits at 0.</summary>
        static bool RayBox(Vector2 o, Vector2 d, Vector2 min, Vector2 max, out float t)
        {
            t = 0f;
            if (o.x >= min.x && o.x <= max.x && o.y >= min.y && o.y <= max.y) return true;

            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (da == 0f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                float enter = Math.Min(t1, t2), exit = Math.Max(t1, t2);
                if (enter > tNear) tNear = enter;
                if (exit < tFar) tFar = exit;
            }
            if (tNear > tFar || tFar < 0f || tNear < 0f) return false;
            t = tNear;
            return true;
        }

        /// <summary>One fixed step: move dynamic bodies and separate them from solid colliders, move kinematic ones by their
        /// velocity, then send contact messages.</summary>
        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            List<Collider2D> colliders = LiveColliders();
            Dictionary<Collider2D, Rigidbody2D> bodyOf = new Dictionary<Collider2D, Rigidbody2D>();
            foreach (Collider2D c in colliders) bodyOf[c] = c.attachedRigidbody;

            foreach (Rigidbody2D body in Host.Live<Rigidbody2D>())
            {
                Integrate(body, dt);
                if (body.bodyType == RigidbodyType2D.Dynamic) Separate(body, colliders, bodyOf);
            }

            // Messages may disable, move or destroy things: gather the state first, then send.
            colliders = LiveColliders();
            bodyOf.Clear();
            foreach (Collider2D c in colliders) bodyOf[c] = c.attachedRigidbody;
            UpdateContacts(colliders, bodyOf);
        }

        static void Integrate(Rigidbody2D body, float dt)
        {
            // No gravity is added to the velocity here, whereas Unity accelerates dynamic bodies
            // by Physics2D.gravity times their gravity scale.
            RigidbodyConstraints2D k = body.constraints;
            Vector2 v = body.velocity;
            if ((k & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
            if ((k & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
            body.velocity = v;
            if (v.x != 0f || v.y != 0f)
            {
                Vector3 p = body.transform.position;
                body.transform.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z);
            }
            if ((k & RigidbodyConstraints2D.FreezeRotation) != 0) body.angularVelocity = 0f;
            else if (body.angularVelocity != 0f)
            {
                Vector3 e = body.transform.eulerAngles;
                body.transform.eulerAngles = new Vector3(e.x, e.y, e.z + body.angularVelocity * dt);
            }
        }

        static bool Solid(Collider2D c) { return c && c.enabled && !c.isTrigger && c.gameObject.activeInHierarchy; }

        /// <summary>Pushes the body's solid colliders out of every other solid collider along the axis of least penetration.
        /// The deepest overlap (by area) is solved first, so a box sliding over a row of tiles is lifted by the tile
        /// under it before it can catch on the edge of the next one.</summary>
        static void Separate(Rigidbody2D body, List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodyOf)
        {
            // Each dynamic body moves itself fully out of every other solid collider, including
            // one on another dynamic body. Unity's solver instead shares that correction between
            // the two bodies by mass.
            List<Collider2D> others = colliders.FindAll(c => !ReferenceEquals(bodyOf[c], body) && Solid(c));
            foreach (Collider2D own in colliders)
            {
                if (!ReferenceEquals(bodyOf[own], body) || !Solid(own)) continue;
                for (int pass = 0; pass <= others.Count; pass++)
                {
                    own.GetBox(out Vector2 aMin, out Vector2 aMax);
                    Collider2D deepest = null;
                    float deepestArea = 0f, ox = 0f, oy = 0f;
                    Vector2 bMin = default, bMax = default;
                    foreach (Collider2D other in others)
                    {
                        other.GetBox(out Vector2 min, out Vector2 max);
                        float overlapX = Math.Min(aMax.x, max.x) - Math.Max(aMin.x, min.x);
                        float overlapY = Math.Min(aMax.y, max.y) - Math.Max(aMin.y, min.y);
                        if (overlapX <= 0f || overlapY <= 0f || overlapX * overlapY <= deepestArea) continue;
                        deepest = other;
                        deepestArea = overlapX * overlapY;
                        ox = overlapX;
                        oy = overlapY;
                        bMin = min;
                        bMax = max;
                    }
                    if (deepest == null) break;

                    Vector2 push;
                    Vector2 v = body.velocity;
                    if (ox < oy)
                    {
                        float dir = (aMin.x + aMax.x) < (bMin.x + bMax.x) ? -1f : 1f;
                        push = new Vector2(dir * ox, 0f);
                        if (v.x * dir < 0f) v.x = 0f;
                    }
                    else
                    {
                        float dir = (aMin.y + aMax.y) < (bMin.y + bMax.y) ? -1f : 1f;
                        push = new Vector2(0f, dir * oy);
                        if (v.y * dir < 0f) v.y = 0f;
                    }
                    body.velocity = v;
                    Vector3 p = body.transform.position;
                    body.transform.position = new Vector3(p.x + push.x, p.y + push.y, p.z);
                }
            }
        }

        /// <summary>Finds the pairs that touch now; sends exit for the ended ones, then enter for new ones (and stay for the others, if asked).</summary>
        static void UpdatePairs(List<Pair> known, List<Pair> touching, string enter, string stay, string exit, bool collision)
        {
            HashSet<Pair> before = new HashSet<Pair>(known);
            HashSet<Pair> now = new HashSet<Pair>(touching);
            List<Pair> ended = known.FindAll(p => !now.Contains(p));
            // Keep the order contacts began in: old ones first, then new ones.
            List<Pair> next = known.FindAll(p => now.Contains(p));
            next.AddRange(touching.FindAll(p => !before.Contains(p)));
            known.Clear();
            known.AddRange(next);

            foreach (Pair p in ended) SendPair(exit, p.a, p.b, collision);
            foreach (Pair p in next)
            {
                if (!before.Contains(p)) SendPair(enter, p.a, p.b, collision);
                else if (stay != null) SendPair(stay, p.a, p.b, collision);
            }
        }

        static bool HasArea(Vector2 min, Vector2 max) { return max.x - min.x > 0f && max.y - min.y > 0f; }

        struct Entry
        {
            public Collider2D collider;
            public Rigidbody2D body;
            public Vector2 min, max;
        }

        /// <summary>Trigger overlaps and solid contacts between the live colliders; only pairs with a body on some side.</summary>
        static void UpdateContacts(List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodyOf)
        {
            Entry[] entries = new Entry[colliders.Count];
            List<int> bodied = new List<int>();
            for (int i = 0; i < entries.Length; i++)
            {
                Collider2D c = colliders[i];
                entries[i].collider = c;
                entries[i].body = bodyOf[c];
                c.GetBox(out entries[i].min, out entries[i].max);
                if (entries[i].body != null) bodied.Add(i);
            }

            List<Pair> triggers = new List<Pair>();
            List<Pair> touching = new List<Pair>();
            foreach (int i in bodied)
            {
                Entry a = entries[i];
                for (int j = 0; j < entries.Length; j++)
                {
                    Entry b = entries[j];
                    // Pairs of two bodies are seen once, from the first.
                    if (j == i || (b.body != null && j < i) || ReferenceEquals(a.body, b.body)) continue;
                    if (a.collider.isTrigger || b.collider.isTrigger)
                    {
                        if (HasArea(a.min, a.max) && HasArea(b.min, b.max) && Overlaps(a.min, a.max, b.min, b.max, 0f))
                            triggers.Add(new Pair(a.collider, b.collider));
                    }
                    else if (a.body.bodyType == RigidbodyType2D.Dynamic || (b.body != null && b.body.bodyType == RigidbodyType2D.Dynamic))
                    {
                        if (Overlaps(a.min, a.max, b.min, b.max, ContactMargin)) touching.Add(new Pair(a.collider, b.collider));
                    }
                }
            }
            UpdatePairs(triggerPairs, triggers, "OnTriggerEnter2D", "OnTriggerStay2D", "OnTriggerExit2D", false);
            // Passing null for stay means OnCollisionStay2D is never sent, while Unity sends it on
            // each step that two colliders stay in contact.
            UpdatePairs(collisionPairs, touching, "OnCollisionEnter2D", null, "OnCollisionExit2D", true);
        }

        /// <summary>Tells both sides: each collider's object, and its body's object when different.</summary>
        static void SendPair(string method, Collider2D a, Collider2D b, bool collision)
        {
            SendTo(method, a, b, collision);
            SendTo(method, b, a, collision);
        }

        static void SendTo(string method, Collider2D self, Collider2D other, bool collision)
        {
            if (self is null || self.gameObject is null || other is null || other.gameObject is null) return;
            object arg = collision ? new Collision2D(other) : (object)other;
            GameObject own = self.gameObject;
            own.Send(method, arg);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && !ReferenceEquals(body.gameObject, own)) body.gameObject.Send(method, arg);
        }

        /// <summary>Forgets every contact (no exit messages).</summary>
        internal static void Reset()
        {
            triggerPairs.Clear();
            collisionPairs.Clear();
        }
    }
}
