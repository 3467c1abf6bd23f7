/*
 * Regular polygon tile shape with sides vertices on a circle of radius around the local origin.
 */
using UnityEngine;
using System.Collections.Generic;
using Galnefen;

namespace BeastBreaker.Beasts.Tiles
{
    public class TileShape_Polygon : TileShape
    {
        const float kCircleResolution = 60;

        [Range(3, 12)]
        public int sides = 6;
        public float radius = 50;

        public override bool isValid => !hasMortar || radius > interiorMortarSize && radius > exteriorMortarSize;

        public override List<Vector2> GetLocalPath()
        {
            List<Vector2> path = new List<Vector2>();

            // Vertices step evenly around the full turn from angle 0; 6 sides give steps of 60.
            float angleIncre = 360f / sides;

            for (int i = 0; i < sides; i++)
            {
                path.Add(VoHelp2D.GetVector(angleIncre * i, radius));
            }
            return path;
        }

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();

            Gizmos.color = Color.clear;
            Gizmos.DrawSphere(transform.position, radius);
        }
    }
}
