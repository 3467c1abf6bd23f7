/*
 * Fills the soft outline with circles on a hexagonal lattice, starting at the generator's origin.
 * Each processed centre emits a circle polygon and queues its six neighbours at twice the radius,
 * keeping only neighbours that lie inside the outline and are not yet seen. Processing stops when
 * no centres remain or after 500 circles, which is logged as an error.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePattern_Circles : ScalePattern
    {
        /// <summary>
        /// Collects every contained neighbour found, duplicates included, for OnDrawGizmos; nothing
        /// in this class clears it.
        /// </summary>
        List<HashVector> debugPoints = new List<HashVector>();
        
        bool IsContained(Vector2 position, List<Vector2> outline) {
            return VoHelp2D.IsPointInPolygon(position, outline);
        }

        /// <summary>
        /// Places resolution points evenly around origin, starting at angle 0 and stepping 360 /
        /// resolution, so 30 gives 30 points 12 apart. A fractional value such as 30.5 yields 31
        /// points, because the int counter is compared against it.
        /// </summary>
        public List<Vector2> GenerateCircle(Vector2 origin, float radius, float resolution) {
            
            var points = new List<Vector2>();

            float radial = 0f;
            float step = 360f / resolution;

            for (int i = 0; i < resolution; i++) {
                points.Add(origin + VoHelp2D.GetVector(radial, radius));
                radial += step;
            }

            return points;
        }
        
        public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator) {

            var origin = generator.origin;
            var outline = new List<Vector2>(generator.softOutline.points);
            var circleRadius = generator.circleRadius;
            
            var points = new HashSet<HashVector>();
            var alreadyProcessed = new HashSet<HashVector>();
            
            // The origin is added without a containment test, so at least one circle is produced
            // even when origin lies outside the outline.
            points.Add(new HashVector(origin));

            // Neighbours sit 2 × radius apart, so adjacent circles touch. Their angles start 30
            // past generator.angle and step by 60: an angle of 0 gives 30, 90, 150, 210, 270 and
            // 330.
            var dist = circleRadius * 2f;
            
            int loopCheck = 0;

            var result = new List<List<Vector2>>();
            
            while (points.Count > 0 && loopCheck < 500) {

                var currentPosition = points.First();
                result.Add(GenerateCircle(currentPosition.vector, circleRadius, generator.circleResolution));

                float angle = generator.angle + 30f;
                for (int i = 0; i < 6; i++) {

                    var nextPosition = new HashVector(currentPosition.vector + VoHelp2D.GetVector(angle, dist));
                    angle += 60f;

                    if (IsContained(nextPosition.vector, outline)) {
                        debugPoints.Add(nextPosition);
                        // Checking both the processed and the pending set keeps a centre from
                        // being queued, and so emitted, twice.
                        if (!alreadyProcessed.Contains(nextPosition) && !points.Contains(nextPosition)) {
                            points.Add(nextPosition);
                        }
                    }
                }
                
                alreadyProcessed.Add(currentPosition);
                points.Remove(currentPosition);

                loopCheck++;
            }

            if (loopCheck >= 500) {
                Debug.LogError("Infinite loop!");
            }

            return result;
        }

        public override void OnDrawGizmos(Transform transform) {
            if (debugPoints == null) {
                return;
            }
            // Each sphere is drawn 0.01 larger than the previous one, so the 101st point gets
            // radius 9.
            float radius = 8f;
            Gizmos.color = Color.yellow;
            foreach (var point in debugPoints) {
                Gizmos.DrawWireSphere(transform.TransformPoint(point.vector), radius);
                radius += 0.01f;
            }
        }
    }
}
