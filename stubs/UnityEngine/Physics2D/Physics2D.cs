// Stand-in for the Unity engine: Physics2D queries (ray and circle casts, overlaps), RaycastHit2D and ContactFilter2D.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SimulationMode2D { FixedUpdate, Script }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Vector2 centroid { get; internal set; }
        public float distance { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask layerMask)
        {
            this.layerMask = layerMask;
            useLayerMask = true;
        }

        /// <summary>
        /// Only the layer mask is checked in this stub; Unity's ContactFilter2D can also filter by
        /// triggers, depth and normal angle.
        /// </summary>
        internal bool Accepts(Collider2D collider) => !useLayerMask || (layerMask.value & (1 << collider.gameObject.layer)) != 0;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>While FixedUpdate, the frame loop's physics step syncs the colliders to their transforms; while Script, only SyncTransforms does.</summary>
        public static SimulationMode2D simulationMode { get; set; } = SimulationMode2D.FixedUpdate;

        /// <summary>Each collider in the world takes its shape from its transform as it is now; the queries read the shapes last taken.</summary>
        public static void SyncTransforms()
        {
            foreach (Collider2D c in InWorld(~0)) c.Sync();
        }

        /// <summary>The colliders in the world, filtered by the layer mask.</summary>
        static IEnumerable<Collider2D> InWorld(int layerMask)
        {
            Collider2D.all.RemoveAll(c => c.isDestroyed);
            foreach (Collider2D c in Collider2D.all.ToArray())
                if (c.inWorld && (layerMask & (1 << c.gameObject.layer)) != 0)
                    yield return c;
        }

        static IEnumerable<Collider2D> InWorld(ContactFilter2D filter)
        {
            foreach (Collider2D c in InWorld(~0))
                if (filter.Accepts(c))
                    yield return c;
        }

        /// <summary>Each collider's first contact along the cast, nearest first.</summary>
        static List<RaycastHit2D> Cast(IEnumerable<Collider2D> colliders, Vector2 origin, float radius, Vector2 direction, float distance)
        {
            direction = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in colliders)
            {
                Shape2D shape = c.GetShape();
                if (!shape.Cast(origin, direction, distance, radius, out float travelled, out Vector2 normal)) continue;
                Vector2 centroid = origin + direction * travelled;
                hits.Add(new RaycastHit2D
                {
                    collider = c,
                    centroid = centroid,
                    point = travelled == 0f ? shape.ClosestPoint(origin) : centroid - normal * radius,
                    normal = normal,
                    distance = travelled,
                });
            }
            // OrderBy is stable, so equal distances keep the order the colliders were made in.
            return hits.OrderBy(h => h.distance).ToList();
        }

        static int Fill<T>(List<T> found, T[] results)
        {
            int count = Mathf.Min(found.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = found[i];
            return count;
        }

        /// <summary>
        /// Here distance and layerMask must be passed, and the same holds for CircleCast; Unity
        /// gives them defaults (infinite distance, DefaultRaycastLayers) and also takes minDepth
        /// and maxDepth arguments.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = Cast(InWorld(layerMask), origin, 0f, direction, distance);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = Cast(InWorld(layerMask), origin, radius, direction, distance);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static int CircleCast(Vector2 origin, float radius, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance) =>
            Fill(Cast(InWorld(contactFilter), origin, radius, direction, distance), results);

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (Collider2D c in InWorld(layerMask))
                if (c.GetShape().Overlaps(point, radius))
                    return c;
            return null;
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            var found = new List<Collider2D>();
            foreach (Collider2D c in InWorld(layerMask))
                if (c.GetShape().Overlaps(point, radius))
                    found.Add(c);
            return Fill(found, results);
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            var found = new List<Collider2D>();
            foreach (Collider2D c in InWorld(layerMask))
                if (c.GetShape().Overlaps(point, 0f))
                    found.Add(c);
            return found.ToArray();
        }

        /// <summary>The other colliders that touch this one; none while it is itself out of the world (disabled or inactive).</summary>
        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results)
        {
            var found = new List<Collider2D>();
            if (!collider.inWorld) return 0;
            Shape2D shape = collider.GetShape();
            foreach (Collider2D c in InWorld(contactFilter))
                if (c != collider && shape.Overlaps(c.GetShape()))
                    found.Add(c);
            return Fill(found, results);
        }
    }
}
