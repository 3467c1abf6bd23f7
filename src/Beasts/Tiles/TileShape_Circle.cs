/*
 * Circle or pie-slice tile shape, optionally stretched along one axis, with a CircleCollider2D
 * shortcut for the plain full-circle case.
 */
using UnityEngine;
using System.Collections.Generic;
using Galnefen;

namespace BeastBreaker.Beasts.Tiles
{
    public class TileShape_Circle : TileShape
    {
        const float kCircleResolution = 60;

        public float radius = 500;
        [Range(0, 360)]
        public int degrees = 360;
        public float stretch;

        /// <summary>
        /// &amp;&amp; binds tighter than ||: without mortar any radius passes; with mortar, the
        /// radius must exceed both mortar widths.
        /// </summary>
        public override bool isValid => !hasMortar || radius > interiorMortarSize && radius > exteriorMortarSize;

        public override List<Vector2> GetLocalPath()
        {
            List<Vector2> path = new List<Vector2>();

            // Positive stretch widens x by 1 + stretch, and negative stretch heightens y by 1 −
            // stretch; stretch 0.5 turns radius 500 into a 750 by 500 ellipse.
            float x_ = stretch > 0 ? stretch : 0;
            float y_ = stretch < 0 ? -stretch : 0;

            // 60 samples spaced 6° apart.
            float angleIncre = 360 / kCircleResolution;

            for (int i = 0; i < kCircleResolution; i++)
            {
                float currentAngle = i * angleIncre;
                // Past the arc, the centre is appended and sampling stops, closing a pie slice:
                // degrees 90 keeps angles 0..90 (16 points) and then adds the centre. The i > 1
                // check keeps at least two arc points even at 0 degrees.
                if (currentAngle > degrees && i > 1)
                {
                    path.Add(Vector2.zero);
                    break;
                }

                float ang = currentAngle * Mathf.Deg2Rad;
                Vector2 nextVertex = new Vector2(Mathf.Cos(ang) * radius * (1 + x_), Mathf.Sin(ang) * radius * (1 + y_));

                path.Add(nextVertex);
            }
            return path;
        }

        public override Collider2D CreateCollider()
        {
            if (stretch == 0 && degrees == 360 && !hasExteriorMortar)
            {
                CircleCollider2D cc = gameObject.AddComponent<CircleCollider2D>();
                // Adds half the interior mortar width, so radius 500 gives 503.
                cc.radius = radius + interiorMortarSize / 2;
                return cc;
            }
            else
            {
                return base.CreateCollider();
            }
        }

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();

            Gizmos.color = Color.clear;
            Gizmos.DrawSphere(transform.position, radius);
        }
    }
}
