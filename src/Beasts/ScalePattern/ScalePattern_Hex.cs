/*
 * Covers the generator's soft outline with edge-sharing hexagons by flood-filling hexagon centres
 * outward from the origin. A hexagon is emitted for every centre taken from the pending set. Only
 * neighbour centres inside the outline are queued, so hexagons near the edge overhang it. The
 * origin's own hexagon is emitted without a containment test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galnefen;
using Debug = UnityEngine.Debug;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePattern_Hex : ScalePattern
    {
        private bool IsContained(Vector2 position, List<Vector2> outline) => VoHelp2D.IsPointInPolygon(position, outline);

        /// <summary>
        /// Returns six vertices at radius from origin, the first at angle and the rest every 60
        /// degrees after it; radius is measured centre to vertex.
        /// </summary>
        public List<Vector2> GenerateHexagon(Vector2 origin, float angle, float radius)
        {
            List<Vector2> result = new();
            for (int i = 0; i < 6; i++)
            {
                result.Add(origin + VoHelp2D.GetVector(angle, radius));
                angle += 60;
            }

            return result;
        }

        List<HashVector> debugPoints = new List<HashVector>();
        public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator)
        {
            Vector2 origin = generator.origin;
            List<Vector2> outline = new(generator.softOutline.points);
            float radius = generator.hexRadius;

            HashSet<HashVector> doneHash = new();
            HashSet<HashVector> pendingHash = new();
            pendingHash.Add(new HashVector(origin, 1));
            // Equals radius times the square root of 3, the centre spacing of edge-sharing
            // hexagons with this circumradius; for radius 10 it is about 17.32.
            float hexDiagonal = Mathf.Sqrt(radius*radius + radius*radius + radius*radius);

            // At most 500 centres are processed; hitting the cap logs an error and returns the
            // hexagons built so far.
            int maxInfinite = 500;
            int infiniteCount = 0;

            List<List<Vector2>> result = new();
            while (pendingHash.Count > 0 && infiniteCount < maxInfinite)
            {
                infiniteCount++;

                HashVector nextPending = pendingHash.First();
                result.Add(GenerateHexagon(nextPending.vector, generator.angle, radius));

                // Neighbour centres lie across the edges, which sit 30 degrees off the vertex
                // directions used in GenerateHexagon.
                float angle = generator.angle + 30f;
                for (int k = 0; k < 6; k++)
                {
                    HashVector newHash = new HashVector(nextPending.vector + VoHelp2D.GetVector(angle, hexDiagonal), 1);
                    angle += 60f;

                    if (IsContained(newHash.vector, outline))
                    {
                        debugPoints.Add(newHash);
                        if (!doneHash.Contains(newHash) && !pendingHash.Contains(newHash))
                        {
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
