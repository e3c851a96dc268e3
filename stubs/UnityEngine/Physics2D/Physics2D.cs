// Stand-in for UnityEngine.Physics2D and RaycastHit2D: on each fixed step moves the bodies, pushes overlapping solid
// colliders of layers that meet apart and sends OnTriggerEnter2D/Stay2D/Exit2D; answers circle-overlap and ray queries
// with exact maths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        const int DefaultRaycastLayers = ~(1 << 2); // every layer but "Ignore Raycast", Unity's default query mask

        // Trigger pairs overlapping after the last step, by the pair's instance ids.
        static Dictionary<(int, int), (Collider2D a, Collider2D b)> triggerPairs = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        static Physics2D()
        {
            PlayerLoop.AddFixedUpdate(Simulate);
            PlayerLoop.AddReset(() => triggerPairs.Clear());
        }

        // Touching this runs the static constructor once: called when the first body or collider is made.
        internal static void EnsureRegistered() { }

        // ---- queries ----
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var circle = new Shape { circle = true, c = point, r = radius, h = new Vector2(radius, radius) };
            var found = new List<Collider2D>();
            foreach (var col in LiveColliders())
                if (InMask(col, layerMask) && Overlap(circle, ShapeOf(col), out _, out var depth) && depth >= 0f) found.Add(col);
            return found.ToArray();
        }

        // All hits along the ray, nearest first. A collider the ray starts inside is hit at distance 0.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            if (direction.sqrMagnitude < 1e-12f) return hits.ToArray();
            var d = direction.normalized;
            foreach (var col in LiveColliders())
                if (InMask(col, layerMask) && Ray(ShapeOf(col), origin, d, distance, out var t, out var n))
                    hits.Add(new RaycastHit2D { collider = col, point = origin + d * t, normal = n, distance = t });
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        // ---- the fixed step ----
        static readonly Vector2 Slack = new Vector2(1f, 1f);
        static void Simulate(float dt)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>()) rb.Step(dt, gravity);

            var cols = LiveColliders();
            var bodies = cols.ConvertAll(c => c.attachedRigidbody);   // once a step: nothing in the pass below changes them
            var boxes = cols.ConvertAll(c => { var s = ShapeOf(c); return (min: s.c - s.h - Slack, max: s.c + s.h + Slack); });   // with room for the pushes below
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    if (boxes[i].max.x < boxes[j].min.x || boxes[j].max.x < boxes[i].min.x || boxes[i].max.y < boxes[j].min.y || boxes[j].max.y < boxes[i].min.y) continue;
                    Collider2D a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject || !LayersMeet(a.gameObject.layer, b.gameObject.layer)) continue;
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if (ra == null && rb == null || ra != null && ra == rb) continue; // Unity needs a body, and not the same one
                    if (!Overlap(ShapeOf(a), ShapeOf(b), out var n, out var depth) || depth <= 0f) continue;
                    if (a.isTrigger || b.isTrigger) now[Key(a, b)] = (a, b);
                    else Separate(ra, rb, n, depth);
                }

            var before = triggerPairs;
            triggerPairs = now;
            foreach (var kv in now)
            {
                string msg = before.ContainsKey(kv.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Send(kv.Value.Item1, msg, kv.Value.Item2);
                Send(kv.Value.Item2, msg, kv.Value.Item1);
            }
            foreach (var kv in before)
                if (!now.ContainsKey(kv.Key) && kv.Value.a != null && kv.Value.b != null)
                {
                    Send(kv.Value.a, "OnTriggerExit2D", kv.Value.b);
                    Send(kv.Value.b, "OnTriggerExit2D", kv.Value.a);
                }
        }

        // The layer collision matrix of the project's Physics 2D settings: every pair of layers meets, as in a new Unity
        // project, until the host (loading the project's settings) or a script makes it ignore one.
        static readonly int[] ignored = new int[32];
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignored[layer1] |= 1 << layer2; ignored[layer2] |= 1 << layer1; }
            else { ignored[layer1] &= ~(1 << layer2); ignored[layer2] &= ~(1 << layer1); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (ignored[layer1] & 1 << layer2) != 0;
        static bool LayersMeet(int a, int b) => !GetIgnoreLayerCollision(a, b);

        static (int, int) Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        // The message goes to the collider's GameObject and to its body's GameObject when that is another one.
        static void Send(Collider2D self, string method, Collider2D other)
        {
            if (self == null || other == null) return;
            var go = self.gameObject;
            var body = self.attachedRigidbody;
            Internal.Messaging.SendMessageToBehaviours(go, method, other);
            if (body != null && body.gameObject != go && self != null) Internal.Messaging.SendMessageToBehaviours(body.gameObject, method, other);
        }

        // Pushes the dynamic bodies out of each other (by inverse mass) and stops their motion into the contact.
        static void Separate(Rigidbody2D ra, Rigidbody2D rb, Vector2 n, float depth)
        {
            bool da = ra != null && ra.bodyType == RigidbodyType2D.Dynamic, db = rb != null && rb.bodyType == RigidbodyType2D.Dynamic;
            if (!da && !db) return;
            float wa = da ? 1f / Mathf.Max(ra.mass, 0.0001f) : 0f, wb = db ? 1f / Mathf.Max(rb.mass, 0.0001f) : 0f;
            if (da)
            {
                ra.position -= n * (depth * wa / (wa + wb));
                float vn = Vector2.Dot(ra.velocity, n);
                if (vn > 0f) ra.velocity -= n * vn;
            }
            if (db)
            {
                rb.position += n * (depth * wb / (wa + wb));
                float vn = Vector2.Dot(rb.velocity, n);
                if (vn < 0f) rb.velocity -= n * vn;
            }
        }

        static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>()) if (c.Live) list.Add(c);
            return list;
        }

        static bool InMask(Collider2D c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

        // ---- geometry: circles and axis-aligned boxes ----
        struct Shape { public bool circle; public Vector2 c; public float r; public Vector2 h; }

        static Shape ShapeOf(Collider2D col) => new Shape { circle = col.IsCircle, c = col.Center, r = col.IsCircle ? col.WorldRadius : 0f, h = col.WorldHalfSize };

        static float Sign(float v) => v < 0f ? -1f : 1f;

        // True when the shapes overlap or touch; n is the unit normal from a to b, depth how far they interpenetrate.
        static bool Overlap(in Shape a, in Shape b, out Vector2 n, out float depth)
        {
            if (a.circle && b.circle)
            {
                var d = b.c - a.c;
                float dist = d.magnitude;
                n = dist > 1e-6f ? d / dist : Vector2.up;
                depth = a.r + b.r - dist;
                return depth >= 0f;
            }
            if (a.circle) return CircleBox(a.c, a.r, b.c, b.h, out n, out depth);
            if (b.circle) { bool hit = CircleBox(b.c, b.r, a.c, a.h, out n, out depth); n = -n; return hit; }
            var e = b.c - a.c;
            float ox = a.h.x + b.h.x - Math.Abs(e.x), oy = a.h.y + b.h.y - Math.Abs(e.y);
            if (ox < oy) { n = new Vector2(Sign(e.x), 0f); depth = ox; }
            else { n = new Vector2(0f, Sign(e.y)); depth = oy; }
            return ox >= 0f && oy >= 0f;
        }

        // Circle (c, r) against box (bc, h); n points from the circle to the box.
        static bool CircleBox(Vector2 c, float r, Vector2 bc, Vector2 h, out Vector2 n, out float depth)
        {
            var local = c - bc;
            var clamped = new Vector2(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y));
            var diff = local - clamped;
            float dist = diff.magnitude;
            if (dist > 1e-6f)
            {
                n = -diff / dist;
                depth = r - dist;
                return depth >= 0f;
            }
            // centre inside the box: leave by the nearest side
            float dx = h.x - Math.Abs(local.x), dy = h.y - Math.Abs(local.y);
            if (dx < dy) { n = new Vector2(-Sign(local.x), 0f); depth = dx + r; }
            else { n = new Vector2(0f, -Sign(local.y)); depth = dy + r; }
            return true;
        }

        // Ray (origin o, unit direction d) against a shape within maxDist: distance t and surface normal n.
        static bool Ray(in Shape s, Vector2 o, Vector2 d, float maxDist, out float t, out Vector2 n)
        {
            t = 0f; n = -d;
            if (s.circle)
            {
                var m = o - s.c;
                float b = Vector2.Dot(m, d), c = Vector2.Dot(m, m) - s.r * s.r;
                if (c <= 0f) return true; // starts inside
                float disc = b * b - c;
                if (disc < 0f || b > 0f) return false;
                t = -b - (float)Math.Sqrt(disc);
                if (t > maxDist) return false;
                n = (o + d * t - s.c).normalized;
                return true;
            }
            float tmin = 0f, tmax = maxDist;
            int axis = -1;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, lo = (i == 0 ? s.c.x : s.c.y) - (i == 0 ? s.h.x : s.h.y),
                      hi = (i == 0 ? s.c.x : s.c.y) + (i == 0 ? s.h.x : s.h.y);
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            if (axis == 0) n = new Vector2(-Sign(d.x), 0f);
            else if (axis == 1) n = new Vector2(0f, -Sign(d.y));
            return true;
        }
    }

}
