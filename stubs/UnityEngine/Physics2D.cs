// Stand-in for UnityEngine.Physics2D: the fixed-step simulation (integrate, joints, overlap tests sending trigger/collision messages; no collision response) and OverlapCircleNonAlloc.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each step tests only pairs that have a moving body, checking bounding boxes first and then
    /// exact circle or polygon tests. It compares the touching pairs with the previous step's pairs
    /// to send Enter and Exit messages. No Stay messages are sent, unlike Unity, which sends
    /// OnCollisionStay2D and OnTriggerStay2D on every step while two colliders touch.
    /// </summary>
    public static class Physics2D
    {
        sealed class Shape
        {
            internal readonly Collider2D collider;
            internal readonly Rigidbody2D body;
            internal readonly List<Vector2[]> polygons = new List<Vector2[]>();
            internal Vector2 center;
            internal float radius;
            internal Vector2 min, max;
            internal readonly bool Moving;

            internal Shape(Collider2D c)
            {
                collider = c;
                body = c.attachedRigidbody;
                Moving = body != null && body.Moves;
                c.GetShape(polygons, out center, out radius);
                if (radius > 0f)
                {
                    min = center - Vector2.one * radius;
                    max = center + Vector2.one * radius;
                    return;
                }
                min = new Vector2(float.MaxValue, float.MaxValue);
                max = new Vector2(float.MinValue, float.MinValue);
                foreach (Vector2[] poly in polygons)
                    foreach (Vector2 p in poly)
                    {
                        min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                        max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
                    }
            }

            internal bool IsCircle => radius > 0f;
        }

        static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        internal static void Reset() => contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        // One physics step: integrate, hold joints, then report contacts that began and ended.
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody2D body in Engine.bodies.ToArray())
                if (body.Moves) body.Integrate(dt);
            foreach (Joint2D joint in Engine.joints.ToArray()) joint.Apply();

            var shapes = new List<Shape>();
            foreach (Collider2D c in Engine.colliders)
                if (Live(c)) shapes.Add(new Shape(c));
            var current = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < shapes.Count; i++)
            {
                if (!shapes[i].Moving) continue;
                for (int j = 0; j < shapes.Count; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    // Kinematic bodies count as moving, so a kinematic body gets collision
                    // messages against static and kinematic colliders. Unity sends those only with
                    // useFullKinematicContacts; triggers fire either way.
                    if (i == j || (b.Moving && j < i)) continue;
                    if (a.body != null && ReferenceEquals(a.body, b.body)) continue;
                    // No layer collision matrix or ignored pair is checked, unlike Unity, which
                    // skips pairs whose layers are set not to collide.
                    if (!Touches(a, b)) continue;
                    current[Key(a.collider, b.collider)] = a.collider.isTrigger || b.collider.isTrigger;
                }
            }
            var previous = contacts;
            contacts = current;
            foreach (var pair in previous)
                if (!current.ContainsKey(pair.Key)) Notify(pair.Key, pair.Value, "Exit");
            foreach (var pair in current)
                if (!previous.ContainsKey(pair.Key)) Notify(pair.Key, pair.Value, "Enter");
        }

        static bool Live(Collider2D c) => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;

        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        static void Notify((Collider2D a, Collider2D b) pair, bool trigger, string phase)
        {
            Send(pair.a, pair.b, trigger, phase);
            Send(pair.b, pair.a, trigger, phase);
        }

        // The message goes to the collider's object and, if different, its rigidbody's object.
        static void Send(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (self.destroyed || other.destroyed) return;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            // Only the two colliders are set on the Collision2D, whereas Unity also fills in
            // contacts and relative velocity.
            object arg = trigger ? other : new Collision2D { collider = other, otherCollider = self };
            GameObject first = self.gameObject;
            GameObject second = self.attachedRigidbody?.gameObject;
            foreach (GameObject target in new[] { first, second == first ? null : second })
            {
                if (target == null) continue;
                foreach (Component c in target.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed) Engine.Call(mb, message, arg, true);
            }
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            int count = 0;
            foreach (Collider2D c in Engine.colliders.ToArray())
            {
                if (count >= results.Length) break;
                if (!Live(c) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var shape = new Shape(c);
                if (CircleHits(shape, point, radius)) results[count++] = c;
            }
            return count;
        }

        static bool Touches(Shape a, Shape b)
        {
            if (a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y) return false;
            if (a.IsCircle) return CircleHits(b, a.center, a.radius);
            if (b.IsCircle) return CircleHits(a, b.center, b.radius);
            foreach (Vector2[] p in a.polygons)
                foreach (Vector2[] q in b.polygons)
                    if (PolygonsOverlap(p, q)) return true;
            return false;
        }

        static bool CircleHits(Shape s, Vector2 center, float radius)
        {
            if (s.IsCircle) return (s.center - center).sqrMagnitude <= (s.radius + radius) * (s.radius + radius);
            foreach (Vector2[] poly in s.polygons)
            {
                if (Inside(center, poly)) return true;
                for (int i = 0; i < poly.Length; i++)
                    if (SegmentDistance(center, poly[i], poly[(i + 1) % poly.Length]) <= radius) return true;
            }
            return false;
        }

        // Simple polygons (convex or not) overlap when edges cross or one holds the other.
        static bool PolygonsOverlap(Vector2[] p, Vector2[] q)
        {
            for (int i = 0; i < p.Length; i++)
                for (int j = 0; j < q.Length; j++)
                    if (SegmentsCross(p[i], p[(i + 1) % p.Length], q[j], q[(j + 1) % q.Length])) return true;
            return Inside(p[0], q) || Inside(q[0], p);
        }

        static float Cross(Vector2 o, Vector2 a, Vector2 b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
            return (d1 == 0 && OnSegment(c, d, a)) || (d2 == 0 && OnSegment(c, d, b)) || (d3 == 0 && OnSegment(a, b, c)) || (d4 == 0 && OnSegment(a, b, d));
        }

        static bool OnSegment(Vector2 a, Vector2 b, Vector2 p) =>
            Math.Min(a.x, b.x) <= p.x && p.x <= Math.Max(a.x, b.x) && Math.Min(a.y, b.y) <= p.y && p.y <= Math.Max(a.y, b.y);

        static bool Inside(Vector2 p, Vector2[] poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }

        static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len == 0f ? 0f : Math.Max(0f, Math.Min(1f, Vector2.Dot(p - a, ab) / len));
            return (p - (a + ab * t)).magnitude;
        }
    }
}
