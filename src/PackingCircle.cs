/*
 * Separates overlapping circles. GetPushedCircleCenter moves another circle's center radially out
 * until the two circles just touch. GetValidPosition repeats that against a list of circles,
 * taking the largest push each pass, until no push exceeds the threshold or 100 passes run.
 */
using UnityEngine;
using BeastBreaker.Data;
using System.Collections.Generic;
using Galnefen;

namespace BeastBreaker {
    public class PackingCircle : MonoBehaviour {

        public const int PackingLayer = 15;

        public float radius = 1000;

        public Vector2 center { get {
            return transform.position;
        }}

        /// <summary>
        /// Two circles overlap when their center distance is below the sum of radii. An overlapping
        /// center is placed at exactly that sum along the same angle. With radius 10 at the origin,
        /// a radius-5 circle at (6,8) (distance 10 &lt; 15) moves to (9,12).
        /// </summary>
        public Vector2 GetPushedCircleCenter(Vector2 otherCenter, float otherRadius) {
            float distSqrd = (radius + otherRadius)*(radius + otherRadius);
            if ((center - otherCenter).sqrMagnitude >= distSqrd) {
                return otherCenter;
            }

            float oldAngle = VoHelp2D.GetAngle(otherCenter - center);
            return center + VoHelp2D.GetVector(oldAngle, Mathf.Sqrt(distSqrd));
        }

        /// <summary>
        /// Starts at this circle's own center and applies only the biggest push per pass. All
        /// pushes are recomputed next pass, since leaving one circle can enter another. A squared
        /// move of at most 0.01 (0.1 units) counts as no move.
        /// </summary>
        public Vector3 GetValidPosition(Transform baseTransform, List<PackingCircle> otherCircles) {
            Vector2 wantedPos = center;
            Vector2 moveDir = Vector2.zero;
            int safety = 0;
            bool movedAtAll = false;

            do {
                movedAtAll = false;

                float movedByBiggest = 0;
                Vector2 newBest = Vector2.zero;
                Vector2 bestOther = Vector2.zero;
                foreach (var other in otherCircles) {
                    Vector2 newWantedPos = other.GetPushedCircleCenter(wantedPos, radius);
                    float movedBy = (newWantedPos - wantedPos).sqrMagnitude;
                    if (movedBy > movedByBiggest && movedBy > 0.01f) {
                        var dir = (newWantedPos - wantedPos).normalized;

                        movedByBiggest = movedBy;
                        newBest = newWantedPos;
                        bestOther = other.center;
                        movedAtAll = true;

                        if (moveDir == Vector2.zero)
                            moveDir = dir;

                        Debug.Log($"Moved by {other.center} / {movedBy}", other);
                    }
                }

                if (movedAtAll) {
                    Debug.Log(bestOther);
                    Debug.DrawLine(wantedPos, bestOther, Color.black, 10);
                    Debug.DrawLine(wantedPos, newBest, Color.red, 10);
                    wantedPos = newBest;
                }

                safety ++;
            } while (movedAtAll && safety < 100);

            // The warning fires whenever all 100 passes were used, so the returned position may
            // still overlap.
            if (safety >= 100) {
                Debug.LogWarning("PackingCircle safety triggered!", this);
            }

            return wantedPos;
        }

        void OnDrawGizmos() {
            Gizmos.DrawWireSphere(transform.position, radius);
        }
    }
}
