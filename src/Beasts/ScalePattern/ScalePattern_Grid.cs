/*
 * Covers the generator's soft outline with a grid of quads rotated to the generator angle, by
 * flood-filling outward from the origin. Each processed grid point yields a quad. Quads with at
 * least one corner inside the outline are kept and queue their four neighbours, so the fill
 * reaches one cell past the edge and then stops. debugPoints records every queued neighbour for
 * OnDrawGizmos.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galnefen;
using Debug = UnityEngine.Debug;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePattern_Grid : ScalePattern
    {
        private const float kHashScale = 1.0f;
        private List<HashVector> debugPoints;

        private bool IsContained(Vector2 position, List<Vector2> outline) => VoHelp2D.IsPointInPolygon(position, outline);

        public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator)
        {
            Vector2 origin = generator.origin;
            List<Vector2> outline = new(generator.softOutline.points);
            float cellWidth = generator.gridCellWidth;
            float cellHeight = generator.gridCellHeight;
            Vector2 lateralDir = VoHelp2D.GetVector(generator.angle, 1);
            Vector2 longitudinalDir = VoHelp2D.GetVector(generator.angle+90, 1);

            // An origin outside the outline gives an empty result instead of a fill.
            if (!IsContained(origin, outline))
            {
                Debug.LogError(string.Format("Origin ({0}) is not contained in outline", origin));
                return new();
            }

            Vector2 adjustedOrigin = origin;
            // Without corner alignment, the seed moves half a cell against lateralDir and half a
            // cell along longitudinalDir. With width 10 and height 20, that is 5 units back
            // laterally and 10 forward longitudinally.
            if (!generator.gridAlignToCorner)
            {
                adjustedOrigin -= (lateralDir*cellWidth*.5f - longitudinalDir*cellHeight*.5f);
            }

            HashSet<HashVector> doneHash = new();
            HashSet<HashVector> pendingHash = new();
            pendingHash.Add(new HashVector(adjustedOrigin, kHashScale));

            List<List<Vector2>> result = new();
            debugPoints = new();

            // Caps processed points, kept and rejected alike, at 500; on reaching the cap an error
            // is logged and the quads gathered so far are returned.
            int maxInfinite = 500;
            int infiniteCount = 0;
            while (pendingHash.Count > 0 && infiniteCount < maxInfinite)
            {
                infiniteCount++;

                // HashSet enumeration order is unspecified, so points are not taken
                // first-in-first-out and the order of quads in the result does not follow distance
                // from the origin.
                HashVector nextPending = pendingHash.First();

                // Corners in winding order, starting at the grid point and going along lateralDir
                // first.
                Vector2[] quad = new Vector2[4]
                {
                    nextPending.vector,
                    nextPending.vector + lateralDir*cellWidth,
                    nextPending.vector + lateralDir*cellWidth + longitudinalDir*cellHeight,
                    nextPending.vector + longitudinalDir*cellHeight,
                };

                int numInsides = 0;
                foreach (Vector2 point in quad)
                {
                    if (IsContained(point, outline))
                    {
                        numInsides++;
                    }
                }

                // A quad is kept when any of its corners is inside, so border cells overhang the
                // outline; cells fully outside are dropped and do not spread.
                if (numInsides > 0)
                {
                    result.Add(new List<Vector2>(quad));

                    foreach (Vector2 point in new Vector2[]
                    {
                        quad[0] + longitudinalDir*cellHeight,
                        quad[0] + lateralDir*cellWidth,
                        quad[0] - longitudinalDir*cellHeight,
                        quad[0] - lateralDir*cellWidth,
                    })
                    {
                        HashVector newHash = new HashVector(point, kHashScale);
                        // Points already done or pending are skipped, so each grid point is
                        // processed once.
                        if (!doneHash.Contains(newHash) && !pendingHash.Contains(newHash))
                        {
                            debugPoints.Add(newHash);
                            pendingHash.Add(newHash);
                        }
                    }
                }

                doneHash.Add(nextPending);
                pendingHash.Remove(nextPending);
            }

            if (infiniteCount >= maxInfinite)
            {
                Debug.LogError("Infinite loop!");
            }

            return result;
        }

        public override void OnDrawGizmos(Transform transform)
        {
            if (debugPoints is null)
            {
                return;
            }

            // Radius starts at 8 and grows by 0.01 per point, so sphere size follows queue order.
            float size = 8;
            Gizmos.color = Color.yellow;
            foreach (var p in debugPoints)
            {
                Gizmos.DrawWireSphere(transform.TransformPoint(p.vector), size);
                size += .01f;
            }
        }
    }
}
