// Stand-in for Unity's 2D physics: collider shapes (box, circle, polygon) in world space from their transforms,
// Physics2D queries by layer, and OnTriggerEnter2D/OnTriggerExit2D computed each fixed step between layers that
// meet in LayerMask's collision matrix. No forces, no collision response: Rigidbody2D only holds a position that
// the game moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CapsuleDirection2D { Vertical, Horizontal }

    public partial class Rigidbody2D : Component
    {
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// The transform moves at once, unlike Unity, where MovePosition moves the body during the
        /// next physics step and a position set on the body reaches the transform only when physics
        /// syncs it.
        /// </summary>
        public void MovePosition(Vector2 target) => position = target;
    }

    public partial class Collider2D : Behaviour
    {
        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                Shape s = WorldShape();
                return new Bounds(new Vector3((s.min.x + s.max.x) / 2f, (s.min.y + s.max.y) / 2f, transform.position.z),
                    new Vector3(s.max.x - s.min.x, s.max.y - s.min.y, 0f));
            }
        }

        internal virtual Shape WorldShape() => Shape.Circle(Center(), 0f);

        internal Vector2 Center()
        {
            Vector3 p = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
            return new Vector2(p.x, p.y);
        }

        internal Vector2 WorldPoint(Vector2 local)
        {
            Vector3 p = transform.TransformPoint(new Vector3(local.x + offset.x, local.y + offset.y, 0f));
            return new Vector2(p.x, p.y);
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Shape WorldShape()
        {
            float hx = size.x / 2f, hy = size.y / 2f;
            return Shape.Polygon(new[] { WorldPoint(new Vector2(-hx, -hy)), WorldPoint(new Vector2(hx, -hy)), WorldPoint(new Vector2(hx, hy)), WorldPoint(new Vector2(-hx, hy)) });
        }
    }

    public partial class CircleCollider2D : Collider2D
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape.Circle(Center(), radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    public partial class PolygonCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override Shape WorldShape()
        {
            Vector2[] world = new Vector2[points.Length];
            for (int i = 0; i < points.Length; i++)
                world[i] = WorldPoint(points[i]);
            return Shape.Polygon(world);
        }
    }

    public partial class EdgeCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        internal override Shape WorldShape()
        {
            // The edge as a closed outline back along itself.
            Vector2[] world = new Vector2[points.Length * 2 - 2];
            for (int i = 0; i < points.Length; i++)
                world[i] = WorldPoint(points[i]);
            for (int i = points.Length - 2; i > 0; i--)
                world[points.Length * 2 - 2 - i] = WorldPoint(points[i]);
            return Shape.Polygon(world);
        }
    }

    /// <summary>A convex world-space shape: a circle or a polygon (concave polygons are treated as their outline's convex parts).</summary>
    internal readonly struct Shape
    {
        public readonly Vector2 center;
        public readonly float radius;
        public readonly Vector2[] points;
        public readonly Vector2 min;
        public readonly Vector2 max;

        private Shape(Vector2 center, float radius, Vector2[] points, Vector2 min, Vector2 max)
        {
            this.center = center;
            this.radius = radius;
            this.points = points;
            this.min = min;
            this.max = max;
        }

        public static Shape Circle(Vector2 c, float r) => new Shape(c, r, null, new Vector2(c.x - r, c.y - r), new Vector2(c.x + r, c.y + r));

        public static Shape Polygon(Vector2[] p)
        {
            Vector2 min = p[0], max = p[0], sum = Vector2.zero;
            foreach (Vector2 v in p)
            {
                min = new Vector2(Math.Min(min.x, v.x), Math.Min(min.y, v.y));
                max = new Vector2(Math.Max(max.x, v.x), Math.Max(max.y, v.y));
                sum += v;
            }
            return new Shape(sum / p.Length, 0f, p, min, max);
        }

        public bool Contains(Vector2 q)
        {
            if (points == null)
                return (q - center).sqrMagnitude <= radius * radius;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                if ((points[i].y > q.y) != (points[j].y > q.y) &&
                    q.x < (points[j].x - points[i].x) * (q.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
                    inside = !inside;
            return inside;
        }

        private float DistanceToEdges(Vector2 q)
        {
            float best = float.MaxValue;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                best = Math.Min(best, SegmentDistance(q, points[j], points[i]));
            return best;
        }

        private static float SegmentDistance(Vector2 q, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len == 0f ? 0f : Math.Clamp(Vector2.Dot(q - a, ab) / len, 0f, 1f);
            return (q - (a + ab * t)).magnitude;
        }

        public bool Overlaps(Shape other)
        {
            if (max.x < other.min.x || other.max.x < min.x || max.y < other.min.y || other.max.y < min.y)
                return false;
            if (points == null && other.points == null)
                return (center - other.center).magnitude <= radius + other.radius;
            if (points == null)
                return other.Overlaps(this);
            if (other.points == null)
                return Contains(other.center) || DistanceToEdges(other.center) <= other.radius;
            // Separated projects every vertex, so a concave polygon, or an edge collider bent into
            // an outline, is tested much like its convex hull and can report overlap inside its
            // hollows. Unity instead splits polygons into convex parts and treats an edge collider
            // as a line only.
            return !Separated(points, other.points) && !Separated(other.points, points);
        }

        private static bool Separated(Vector2[] a, Vector2[] b)
        {
            for (int i = 0, j = a.Length - 1; i < a.Length; j = i++)
            {
                Vector2 axis = new Vector2(-(a[i].y - a[j].y), a[i].x - a[j].x);
                float aMin = float.MaxValue, aMax = float.MinValue, bMin = float.MaxValue, bMax = float.MinValue;
                foreach (Vector2 p in a)
                {
                    float d = Vector2.Dot(p, axis);
                    aMin = Math.Min(aMin, d);
                    aMax = Math.Max(aMax, d);
                }
                foreach (Vector2 p in b)
                {
                    float d = Vector2.Dot(p, axis);
                    bMin = Math.Min(bMin, d);
                    bMax = Math.Max(bMax, d);
                }
                if (aMax < bMin || bMax < aMin)
                    return true;
            }
            return false;
        }

        /// <summary>Distance along the unit direction from origin to this shape's outline, or -1 if the ray misses.</summary>
        public float RayDistance(Vector2 origin, Vector2 dir, float maxDistance, out Vector2 normal)
        {
            normal = -dir;
            if (Contains(origin))
                return 0f;
            float best = -1f;
            if (points == null)
            {
                Vector2 m = origin - center;
                float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - radius * radius;
                float disc = b * b - c;
                if (disc < 0f)
                    return -1f;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0f || t > maxDistance)
                    return -1f;
                normal = (origin + dir * t - center).normalized;
                return t;
            }
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[j], e = points[i] - points[j];
                float denom = dir.x * e.y - dir.y * e.x;
                if (Math.Abs(denom) < 1e-9f)
                    continue;
                Vector2 d = a - origin;
                float t = (d.x * e.y - d.y * e.x) / denom;
                float u = (d.x * dir.y - d.y * dir.x) / denom;
                if (t >= 0f && t <= maxDistance && u >= 0f && u <= 1f && (best < 0f || t < best))
                {
                    best = t;
                    normal = new Vector2(e.y, -e.x).normalized;
                    if (Vector2.Dot(normal, dir) > 0f)
                        normal = -normal;
                }
            }
            return best;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }
    }

    public static partial class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        public static bool queriesHitTriggers = true;

        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        private static List<Collider2D> Colliders(int layerMask)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                    continue;
                foreach (Component c in go.components)
                    if (c is Collider2D col && col.enabled && (queriesHitTriggers || !col.isTrigger))
                        found.Add(col);
            }
            return found;
        }

        private static int Mask(ContactFilter2D filter) => filter.useLayerMask ? filter.layerMask.value : AllLayers;

        private static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            foreach (Collider2D c in Colliders(layerMask))
            {
                Shape s = c.WorldShape();
                if (dir == Vector2.zero)
                {
                    if (s.Contains(origin))
                        hits.Add(new RaycastHit2D { collider = c, point = origin, normal = Vector2.zero, distance = 0f });
                    continue;
                }
                float t = s.RayDistance(origin, dir, distance, out Vector2 normal);
                if (t >= 0f)
                    hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, normal = normal, distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static List<Collider2D> Overlap(Shape shape, int layerMask)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in Colliders(layerMask))
                if (c.WorldShape().Overlaps(shape))
                    found.Add(c);
            return found;
        }

        private static int Fill<T>(List<T> found, T[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++)
                results[i] = found[i];
            return n;
        }

        private static int Fill<T>(List<T> found, List<T> results)
        {
            results.Clear();
            results.AddRange(found);
            return found.Count;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Cast(origin, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : default;
        }

        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, List<RaycastHit2D> results, float distance = float.PositiveInfinity)
            => Fill(Cast(origin, direction, distance, Mask(contactFilter)), results);

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, direction, distance, layerMask).ToArray();

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Fill(Cast(origin, direction, distance, layerMask), results);

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers)
            => Fill(Cast(start, end - start, (end - start).magnitude, layerMask), results);

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // Swept circle, sampled at steps of half the radius along the path.
            Vector2 dir = direction.normalized;
            float step = Math.Max(radius / 2f, 0.01f);
            // A cast with no distance limit stops at 1000 units. Each hit's point is the sampled
            // circle centre and its normal is the reverse of the direction, unlike Unity, which
            // reports the contact point on the collider's surface and that surface's normal. The
            // distance is rounded down to a multiple of the step.
            float length = float.IsInfinity(distance) ? 1000f : distance;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            HashSet<Collider2D> seen = new HashSet<Collider2D>();
            for (float t = 0f; t <= length + step / 2f; t += step)
            {
                Vector2 p = origin + dir * Math.Min(t, length);
                foreach (Collider2D c in Overlap(Shape.Circle(p, radius), layerMask))
                    if (seen.Add(c))
                        hits.Add(new RaycastHit2D { collider = c, point = p, normal = -dir, distance = Math.Min(t, length) });
            }
            return Fill(hits, results);
        }

        public static int OverlapCircle(Vector2 point, float radius, ContactFilter2D contactFilter, List<Collider2D> results)
            => Fill(Overlap(Shape.Circle(point, radius), Mask(contactFilter)), results);

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
            => Fill(Overlap(Shape.Circle(point, radius), layerMask), results);

        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers)
            => Fill(Overlap(Box(point, size, angle), layerMask), results);

        public static int OverlapCapsuleNonAlloc(Vector2 point, Vector2 size, CapsuleDirection2D direction, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            // The capsule as a polygon: its straight part plus rounded ends sampled at eight points each.
            bool horizontal = direction == CapsuleDirection2D.Horizontal;
            float r = (horizontal ? size.y : size.x) / 2f;
            float half = Math.Max((horizontal ? size.x : size.y) / 2f - r, 0f);
            List<Vector2> outline = new List<Vector2>();
            for (int end = 0; end < 2; end++)
                for (int i = 0; i <= 8; i++)
                {
                    double a = Math.PI * (i / 8.0 + end) + (horizontal ? -Math.PI / 2 : 0);
                    Vector2 c = horizontal ? new Vector2(end == 0 ? half : -half, 0f) : new Vector2(0f, end == 0 ? half : -half);
                    outline.Add(Rotate(c + new Vector2((float)Math.Cos(a) * r, (float)Math.Sin(a) * r), angle) + point);
                }
            return Fill(Overlap(Shape.Polygon(outline.ToArray()), layerMask), results);
        }

        private static Shape Box(Vector2 center, Vector2 size, float angle)
        {
            float hx = size.x / 2f, hy = size.y / 2f;
            return Shape.Polygon(new[] { center + Rotate(new Vector2(-hx, -hy), angle), center + Rotate(new Vector2(hx, -hy), angle), center + Rotate(new Vector2(hx, hy), angle), center + Rotate(new Vector2(-hx, hy), angle) });
        }

        private static Vector2 Rotate(Vector2 v, float degrees)
        {
            double a = degrees * Math.PI / 180.0;
            float cos = (float)Math.Cos(a), sin = (float)Math.Sin(a);
            return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
        }

        /// <summary>One fixed step: trigger pairs (one a trigger, one side with a Rigidbody2D, on layers that meet) that begin or end touching.</summary>
        internal static void Step()
        {
            // Colliders() applies queriesHitTriggers, so setting it false removes every trigger
            // from this step and no trigger messages are sent. In Unity, that setting affects only
            // queries, not contacts.
            List<Collider2D> all = Colliders(AllLayers);
            List<(Collider2D c, Shape s)> shapes = new List<(Collider2D, Shape)>(all.Count);
            foreach (Collider2D c in all)
                shapes.Add((c, c.WorldShape()));
            shapes.Sort((a, b) => a.s.min.x.CompareTo(b.s.min.x));
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count && shapes[j].s.min.x <= shapes[i].s.max.x; j++)
                {
                    Collider2D a = shapes[i].c, b = shapes[j].c;
                    // Pairs with no trigger are skipped, so OnCollisionEnter2D and
                    // OnCollisionExit2D are never sent, unlike Unity.
                    if (!a.isTrigger && !b.isTrigger)
                        continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null)
                        continue;
                    if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody)
                        continue;
                    if (!LayerMask.LayersMeet(a.gameObject.layer, b.gameObject.layer))
                        continue;
                    if (shapes[i].s.Overlaps(shapes[j].s))
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            HashSet<(Collider2D, Collider2D)> before = touching;
            touching = now;
            // Only enter and exit are sent, unlike Unity, which also sends OnTriggerStay2D while a
            // pair keeps touching.
            foreach ((Collider2D a, Collider2D b) in now)
                if (!before.Contains((a, b)))
                {
                    Send(a, "OnTriggerEnter2D", b);
                    Send(b, "OnTriggerEnter2D", a);
                }
            foreach ((Collider2D a, Collider2D b) in before)
                if (!now.Contains((a, b)))
                {
                    Send(a, "OnTriggerExit2D", b);
                    Send(b, "OnTriggerExit2D", a);
                }
        }

        private static void Send(Collider2D receiver, string message, Collider2D other)
        {
            if (receiver.isDestroyed || !receiver.gameObject.activeInHierarchy)
                return;
            // Only the collider's own GameObject receives the message, unlike Unity, which also
            // sends it to the GameObject of the attached Rigidbody2D when that is a different
            // object.
            foreach (Component c in receiver.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && !mb.isDestroyed)
                    Engine.Invoke(mb, message, other);
        }
    }
}
