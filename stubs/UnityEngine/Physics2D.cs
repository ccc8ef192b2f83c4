// Stand-in for Unity's 2D physics: Rigidbody2D velocity moves its object each fixed step; box and edge
// colliders are shapes in their object's world frame; trigger messages when shapes start or stop overlapping;
// OverlapCollider and Distance. There is no collision solver: the game bounces its residents itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool freezeRotation;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>Convex pieces of the shape, in world coordinates.</summary>
        internal virtual List<Vector2[]> WorldShape() => new List<Vector2[]>();

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            var shape = WorldShape();
            int count = 0;
            foreach (var other in Physics2D.ActiveColliders())
            {
                if (other == this) continue;
                if (contactFilter.useLayerMask && (contactFilter.layerMask.value & (1 << other.gameObject.layer)) == 0) continue;
                if (!Physics2D.Overlap(shape, other.WorldShape(), out _)) continue;
                if (count < results.Length) results[count] = other;
                count++;
            }
            return Math.Min(count, results.Length);
        }

        /// <summary>
        /// When the shapes do not touch, distance and normal are measured between the averages of
        /// each shape's corner points, not between their closest points as in Unity.
        /// </summary>
        public ColliderDistance2D Distance(Collider2D other)
        {
            var mine = WorldShape();
            var theirs = other.WorldShape();
            var result = new ColliderDistance2D { isValid = true };
            if (Physics2D.Overlap(mine, theirs, out var penetration))
            {
                result.isOverlapped = true;
                result.distance = -penetration.magnitude;
                result.normal = penetration.normalized;
            }
            else
            {
                Vector2 dir = Physics2D.Center(theirs) - Physics2D.Center(mine);
                result.distance = dir.magnitude;
                result.normal = dir.normalized;
            }
            return result;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        internal override List<Vector2[]> WorldShape()
        {
            Vector2 h = size / 2;
            var t = transform;
            return new List<Vector2[]>
            {
                new Vector2[]
                {
                    t.TransformPoint(offset + new Vector2(-h.x, -h.y)),
                    t.TransformPoint(offset + new Vector2(h.x, -h.y)),
                    t.TransformPoint(offset + new Vector2(h.x, h.y)),
                    t.TransformPoint(offset + new Vector2(-h.x, h.y)),
                }
            };
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public float edgeRadius;
        [SerializeField] private Vector2[] m_Points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        public Vector2[] points => (Vector2[])m_Points.Clone();

        /// <summary>
        /// Accepts any list, even one with fewer than two points, and always returns true; Unity's
        /// SetPoints refuses fewer than two points and returns false. With fewer than two points,
        /// WorldShape here yields no pieces.
        /// </summary>
        public bool SetPoints(List<Vector2> newPoints)
        {
            m_Points = newPoints.ToArray();
            return true;
        }

        internal override List<Vector2[]> WorldShape()
        {
            var t = transform;
            // Each edge gets a half-thickness of at least 0.01, so every segment becomes a thin
            // box with area, whereas in Unity an edge with zero radius is a bare line.
            float radius = Math.Max(edgeRadius * Math.Abs(t.lossyScale.x), 0.01f);
            var pieces = new List<Vector2[]>();
            for (int i = 1; i < m_Points.Length; i++)
            {
                Vector2 a = t.TransformPoint(m_Points[i - 1]);
                Vector2 b = t.TransformPoint(m_Points[i]);
                Vector2 dir = (b - a).normalized;
                if (dir == Vector2.zero) dir = Vector2.right;
                Vector2 n = new Vector2(-dir.y, dir.x) * radius;
                a -= dir * radius;
                b += dir * radius;
                pieces.Add(new[] { a - n, b - n, b + n, a + n });
            }
            return pieces;
        }
    }

    public struct ColliderDistance2D
    {
        public float distance;
        public Vector2 normal;
        public bool isOverlapped;
        public bool isValid;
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

    public struct LayerMask
    {
        // the project's layers (names from Constant), one fixed number each
        private static readonly string[] names =
            { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "community", "resident", "resident2", "obstacle", "weakobstacle", "resident2r" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public static class Physics2D
    {
        private static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        private static Dictionary<(int, int), (Collider2D, Collider2D)> contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = layer1 < layer2 ? (layer1, layer2) : (layer2, layer1);
            if (ignore) ignoredLayers.Add(key);
            else ignoredLayers.Remove(key);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) =>
            ignoredLayers.Contains(layer1 < layer2 ? (layer1, layer2) : (layer2, layer1));

        internal static void ResetState()
        {
            ignoredLayers.Clear();
            contacts.Clear();
        }

        internal static List<Collider2D> ActiveColliders()
        {
            var result = new List<Collider2D>();
            foreach (var c in Player.FindActive(typeof(Collider2D)))
            {
                var collider = (Collider2D)c;
                if (collider.enabled) result.Add(collider);
            }
            return result;
        }

        /// <summary>One fixed step: bodies move by their velocity, then overlaps are compared with the last step's.</summary>
        internal static void Step(float dt)
        {
            // one walk over the scene for both the bodies and the colliders
            var colliders = new List<Collider2D>();
            foreach (var c in Player.FindActive(typeof(Component)))
            {
                if (c is Rigidbody2D rb && rb.velocity != Vector2.zero) rb.transform.position += (Vector3)(rb.velocity * dt);
                else if (c is Collider2D collider && collider.enabled) colliders.Add(collider);
            }

            var items = new List<(Collider2D collider, Rigidbody2D body, List<Vector2[]> shape, Rect box)>(colliders.Count);
            foreach (var collider in colliders)
            {
                var shape = collider.WorldShape();
                items.Add((collider, collider.attachedRigidbody, shape, Bounds(shape)));
            }
            items.Sort((a, b) => a.box.xMin.CompareTo(b.box.xMin));

            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < items.Count; i++)
            {
                var a = items[i];
                for (int j = i + 1; j < items.Count && items[j].box.xMin <= a.box.xMax; j++)
                {
                    var b = items[j];
                    if (a.body == null && b.body == null) continue;
                    if (a.body != null && a.body == b.body) continue;
                    if (b.box.yMin > a.box.yMax || a.box.yMin > b.box.yMax) continue;
                    if (GetIgnoreLayerCollision(a.collider.gameObject.layer, b.collider.gameObject.layer)) continue;
                    if (!Overlap(a.shape, b.shape, out _)) continue;
                    int ia = a.collider.GetInstanceID(), ib = b.collider.GetInstanceID();
                    now[ia < ib ? (ia, ib) : (ib, ia)] = ia < ib ? (a.collider, b.collider) : (b.collider, a.collider);
                }
            }

            var previous = contacts;
            contacts = now;
            foreach (var pair in previous)
            {
                if (now.ContainsKey(pair.Key)) continue;
                var (c1, c2) = pair.Value;
                if (!c1.destroyed) SendTrigger(c1.gameObject, "OnTriggerExit2D", c2);
                if (!c2.destroyed) SendTrigger(c2.gameObject, "OnTriggerExit2D", c1);
            }
            // Pairs that keep overlapping get no OnTriggerStay2D, unlike Unity, which sends it
            // every step while they touch. Pairs are also reported as triggers even when neither
            // collider has isTrigger set.
            foreach (var pair in now)
            {
                if (previous.ContainsKey(pair.Key)) continue;
                var (c1, c2) = pair.Value;
                SendTrigger(c1.gameObject, "OnTriggerEnter2D", c2);
                SendTrigger(c2.gameObject, "OnTriggerEnter2D", c1);
            }
        }

        private static void SendTrigger(GameObject go, string message, Collider2D other)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                // Disabled scripts are skipped here, while Unity sends trigger messages to
                // disabled MonoBehaviours too.
                if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) Player.Send(mb, message, other);
            }
        }

        private static Rect Bounds(List<Vector2[]> shape)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (var poly in shape)
            {
                foreach (var p in poly)
                {
                    minX = Math.Min(minX, p.x); maxX = Math.Max(maxX, p.x);
                    minY = Math.Min(minY, p.y); maxY = Math.Max(maxY, p.y);
                }
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        internal static Vector2 Center(List<Vector2[]> shape)
        {
            Vector2 sum = Vector2.zero;
            int n = 0;
            foreach (var poly in shape)
            {
                foreach (var p in poly) { sum += p; n++; }
            }
            return n == 0 ? sum : sum / n;
        }

        /// <summary>
        /// Whether two shapes overlap; penetration is the deepest piece's separating vector,
        /// pointing from the first shape towards the second.
        /// </summary>
        internal static bool Overlap(List<Vector2[]> first, List<Vector2[]> second, out Vector2 penetration)
        {
            penetration = Vector2.zero;
            bool any = false;
            float deepest = -1;
            foreach (var p in first)
            {
                foreach (var q in second)
                {
                    if (!Sat(p, q, out Vector2 axis, out float depth)) continue;
                    any = true;
                    if (depth > deepest)
                    {
                        deepest = depth;
                        penetration = axis * depth;
                    }
                }
            }
            return any;
        }

        private static bool Sat(Vector2[] p, Vector2[] q, out Vector2 bestAxis, out float bestDepth)
        {
            bestAxis = Vector2.zero;
            bestDepth = float.MaxValue;
            foreach (var poly in new[] { p, q })
            {
                for (int i = 0; i < poly.Length; i++)
                {
                    Vector2 edge = poly[(i + 1) % poly.Length] - poly[i];
                    Vector2 axis = new Vector2(-edge.y, edge.x).normalized;
                    if (axis == Vector2.zero) continue;
                    Project(p, axis, out float minP, out float maxP);
                    Project(q, axis, out float minQ, out float maxQ);
                    float depth = Math.Min(maxP - minQ, maxQ - minP);
                    if (depth <= 0) return false;
                    if (depth < bestDepth)
                    {
                        bestDepth = depth;
                        bestAxis = axis;
                    }
                }
            }
            Vector2 centers = Mean(q) - Mean(p);
            if (Vector2.Dot(centers, bestAxis) < 0) bestAxis = -bestAxis;
            return true;
        }

        private static Vector2 Mean(Vector2[] poly)
        {
            Vector2 sum = Vector2.zero;
            foreach (var v in poly) sum += v;
            return sum / poly.Length;
        }

        private static void Project(Vector2[] poly, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (var v in poly)
            {
                float d = Vector2.Dot(v, axis);
                if (d < min) min = d;
                if (d > max) max = d;
            }
        }
    }
}
