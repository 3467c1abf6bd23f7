// Stand-in for the Unity engine: the world-space geometry behind the 2D colliders and their queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A collider's shape in world space: paths of points, closed (a solid area, even-odd over all paths) or open
    /// (a chain of edges), every segment thickened by <see cref="radius"/>. A circle is one closed path of its centre.
    /// </summary>
    internal sealed class Shape2D
    {
        public readonly List<Vector2[]> paths = new List<Vector2[]>();
        public bool closed;
        public float radius;

        IEnumerable<(Vector2 a, Vector2 b)> Segments()
        {
            foreach (Vector2[] path in paths)
            {
                if (path.Length == 1) yield return (path[0], path[0]);
                int count = closed && path.Length > 2 ? path.Length : path.Length - 1;
                for (int i = 0; i < count; i++) yield return (path[i], path[(i + 1) % path.Length]);
            }
        }

        IEnumerable<Vector2> Vertices()
        {
            foreach (Vector2[] path in paths)
                foreach (Vector2 point in path)
                    yield return point;
        }

        /// <summary>Whether the point lies inside the closed paths, even-odd.</summary>
        bool InsideArea(Vector2 p)
        {
            if (!closed) return false;
            bool inside = false;
            foreach (Vector2[] path in paths)
                for (int i = 0, j = path.Length - 1; i < path.Length && path.Length > 2; j = i++)
                    if ((path[i].y > p.y) != (path[j].y > p.y) &&
                        p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                        inside = !inside;
            return inside;
        }

        static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 e = b - a;
            float lengthSq = e.sqrMagnitude;
            if (lengthSq == 0f) return a;
            return a + e * Mathf.Clamp01(Vector2.Dot(p - a, e) / lengthSq);
        }

        /// <summary>The nearest point of the segments (not thickened) to p.</summary>
        Vector2 ClosestOnSegments(Vector2 p)
        {
            Vector2 best = p;
            float bestSq = float.PositiveInfinity;
            foreach (var (a, b) in Segments())
            {
                Vector2 c = ClosestOnSegment(p, a, b);
                float sq = (p - c).sqrMagnitude;
                if (sq < bestSq) { bestSq = sq; best = c; }
            }
            return best;
        }

        /// <summary>Whether a circle of radius extra at p touches the shape (extra 0: whether p is in it).</summary>
        public bool Overlaps(Vector2 p, float extra) =>
            InsideArea(p) || (paths.Count > 0 && (p - ClosestOnSegments(p)).magnitude <= radius + extra);

        /// <summary>The point of the shape nearest to p (p itself when inside).</summary>
        public Vector2 ClosestPoint(Vector2 p)
        {
            if (InsideArea(p)) return p;
            Vector2 c = ClosestOnSegments(p);
            float distance = (p - c).magnitude;
            return distance <= radius ? p : c + (p - c) / distance * radius;
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        static float SegmentDistance(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            Vector2 e = b - a, f = d - c;
            float denominator = Cross(e, f);
            if (denominator != 0f)
            {
                float s = Cross(c - a, f) / denominator, u = Cross(c - a, e) / denominator;
                if (s >= 0f && s <= 1f && u >= 0f && u <= 1f) return 0f;
            }
            return Mathf.Min(Mathf.Min((a - ClosestOnSegment(a, c, d)).magnitude, (b - ClosestOnSegment(b, c, d)).magnitude),
                Mathf.Min((c - ClosestOnSegment(c, a, b)).magnitude, (d - ClosestOnSegment(d, a, b)).magnitude));
        }

        public bool Overlaps(Shape2D other)
        {
            foreach (var (a, b) in Segments())
                foreach (var (c, d) in other.Segments())
                    if (SegmentDistance(a, b, c, d) <= radius + other.radius) return true;
            foreach (Vector2 v in other.Vertices()) if (InsideArea(v)) return true;
            foreach (Vector2 v in Vertices()) if (other.InsideArea(v)) return true;
            return false;
        }

        /// <summary>
        /// Sweeps a circle of radius castRadius (0 for a ray) from origin along the unit direction, up to maxDistance.
        /// Gives the distance travelled to the first contact and the surface normal there; a start that already
        /// touches the shape gives distance 0 and the normal opposite the direction.
        /// </summary>
        public bool Cast(Vector2 origin, Vector2 direction, float maxDistance, float castRadius, out float distance, out Vector2 normal)
        {
            distance = 0f;
            normal = -direction;
            if (Overlaps(origin, castRadius)) return true;

            float r = radius + castRadius;
            distance = float.PositiveInfinity;
            foreach (var (a, b) in Segments())
            {
                Vector2 e = b - a;
                Vector2 side = new Vector2(-e.y, e.x).normalized;
                if (Vector2.Dot(side, direction) > 0f) side = -side;
                if (e.sqrMagnitude > 0f) CastSegment(origin, direction, a + side * r, b + side * r, side, ref distance, ref normal);
                if (r > 0f)
                {
                    CastCircle(origin, direction, a, r, ref distance, ref normal);
                    CastCircle(origin, direction, b, r, ref distance, ref normal);
                }
            }
            return distance <= maxDistance;
        }

        static void CastSegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b, Vector2 side, ref float best, ref Vector2 normal)
        {
            Vector2 e = b - a, w = a - o;
            float denominator = Cross(d, e);
            if (denominator == 0f) return;
            float t = Cross(w, e) / denominator, s = Cross(w, d) / denominator;
            if (t >= 0f && t < best && s >= 0f && s <= 1f) { best = t; normal = side; }
        }

        static void CastCircle(Vector2 o, Vector2 d, Vector2 centre, float r, ref float best, ref Vector2 normal)
        {
            Vector2 m = o - centre;
            float b = Vector2.Dot(m, d), c = m.sqrMagnitude - r * r, discriminant = b * b - c;
            if (discriminant < 0f) return;
            float t = -b - Mathf.Sqrt(discriminant);
            if (t >= 0f && t < best) { best = t; normal = (o + d * t - centre) / r; }
        }
    }
}
