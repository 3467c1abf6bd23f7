/*
 * Capsule-like tile shape: one half of a round outline is raised by length and the other half
 * stays at the origin.
 */
using UnityEngine;
using System.Collections.Generic;
using Galnefen;

namespace BeastBreaker.Beasts.Tiles
{
    public class TileShape_Line : TileShape
    {
        const float kCircleResolution = 60;

        public float radius = 100;
        public float length = 500;

        public override bool isValid => !hasMortar || radius > interiorMortarSize && radius > exteriorMortarSize;

        public override List<Vector2> GetLocalPath()
        {
            List<Vector2> path = new List<Vector2>();

            float angleIncre = interiorMortarSize;

            for (int i = 0; i < kCircleResolution; i++)
            {
                // Points 0..30 are raised by length and points 31..59 stay at the origin. The
                // angle steps by 6 (interiorMortarSize), so 60 steps span 0 to 354, the same full
                // turn Polygon divides.
                Vector2 len = i > 30 ? Vector2.zero : (Vector2.up * length);

                path.Add(len + VoHelp2D.GetVector(angleIncre * i, radius));
            }
            return path;
        }

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();
        }
    }
}
