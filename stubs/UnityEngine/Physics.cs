// Stand-in for UnityEngine's 2D physics: real geometry, no simulation. Colliders answer OverlapPoint in world
// space; Physics2D.OverlapPoint picks the enabled collider on an active object with the lowest Z;
// Physics2D.Linecast tests segments against the colliders of a layer mask.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Face" };
        public static int NameToLayer(string p_name) => System.Array.IndexOf(s_layers, p_name);
        public static int GetMask(params string[] p_names)
        {
            int m = 0;
            foreach (string n in p_names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal bool Live => enabled && gameObject.activeInHierarchy && !m_destroyed;
        public abstract bool OverlapPoint(Vector2 p_point);
        internal abstract float? Hit(Vector2 p_a, Vector2 p_b);

        // The distance along a-b (0..1) where the segment first meets the segment c-d.
        internal static float? Segment(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            Vector2 r = b - a, s = d - c;
            float den = r.x * s.y - r.y * s.x;
            if (Mathf.Abs(den) < 1e-9f) return null;
            Vector2 ca = c - a;
            float t = (ca.x * s.y - ca.y * s.x) / den, u = (ca.x * r.y - ca.y * r.x) / den;
            return t >= 0 && t <= 1 && u >= 0 && u <= 1 ? t : (float?)null;
        }

        internal float? Polygon(Vector2 a, Vector2 b, IList<Vector2> p_worldPoints, bool p_closed)
        {
            if (p_closed && OverlapPoint(a)) return 0f;
            float? best = null;
            int n = p_worldPoints.Count;
            for (int i = 0; i < (p_closed ? n : n - 1); i++)
            {
                float? t = Segment(a, b, p_worldPoints[i], p_worldPoints[(i + 1) % n]);
                if (t.HasValue && (!best.HasValue || t < best)) best = t;
            }
            return best;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        Vector2 Center => transform.TransformPoint(offset);
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        public override bool OverlapPoint(Vector2 p_point) => (p_point - Center).sqrMagnitude <= WorldRadius * WorldRadius;
        internal override float? Hit(Vector2 a, Vector2 b)
        {
            if (OverlapPoint(a)) return 0f;
            Vector2 d = b - a, f = a - Center;
            float qa = Vector2.Dot(d, d), qb = 2 * Vector2.Dot(f, d), qc = Vector2.Dot(f, f) - WorldRadius * WorldRadius;
            float disc = qb * qb - 4 * qa * qc;
            if (qa == 0 || disc < 0) return null;
            float t = (-qb - Mathf.Sqrt(disc)) / (2 * qa);
            return t >= 0 && t <= 1 ? t : (float?)null;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override bool OverlapPoint(Vector2 p_point)
        {
            Vector2 l = (Vector2)transform.InverseTransformPoint(p_point) - offset;
            return Mathf.Abs(l.x) <= size.x / 2 && Mathf.Abs(l.y) <= size.y / 2;
        }
        internal override float? Hit(Vector2 a, Vector2 b)
        {
            Vector2 h = size / 2;
            List<Vector2> c = new List<Vector2>();
            foreach (Vector2 k in new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }) c.Add(transform.TransformPoint(k + offset));
            return Polygon(a, b, c, true);
        }
    }

    /// <summary>An edge collider has no area: it never overlaps a point, lines meet its segments.</summary>
    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        public override bool OverlapPoint(Vector2 p_point) => false;
        internal override float? Hit(Vector2 a, Vector2 b)
        {
            List<Vector2> c = new List<Vector2>();
            foreach (Vector2 k in points) c.Add(transform.TransformPoint(k + offset));
            return Polygon(a, b, c, false);
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static IEnumerable<Collider2D> Colliders(int p_mask)
        {
            foreach (GameObject go in Player.Live())
                if (((1 << go.layer) & p_mask) != 0 && go.activeInHierarchy)
                    foreach (Collider2D c in go.GetComponents<Collider2D>()) if (c.Live) yield return c;
        }

        public static Collider2D OverlapPoint(Vector2 p_point, int p_layerMask = DefaultRaycastLayers)
        {
            Collider2D best = null;
            foreach (Collider2D c in Colliders(p_layerMask))
                if (c.OverlapPoint(p_point) && (best == null || c.transform.position.z < best.transform.position.z)) best = c;
            return best;
        }

        public static RaycastHit2D Linecast(Vector2 p_start, Vector2 p_end, int p_layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = default;
            float bestT = float.MaxValue;
            foreach (Collider2D c in Colliders(p_layerMask))
            {
                float? t = c.Hit(p_start, p_end);
                if (t.HasValue && t.Value < bestT)
                {
                    bestT = t.Value;
                    best = new RaycastHit2D { collider = c, fraction = t.Value, point = Vector2.Lerp(p_start, p_end, t.Value), distance = (p_end - p_start).magnitude * t.Value };
                }
            }
            return best;
        }
    }
}
