/*
 * Holds one scale's base outline, fixed at construction, plus the inner and outer outlines and
 * type that are set afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScaleShape
    {
        public List<Vector2> baseOutline { get; private set; }
        public List<Vector2> innerOutline = new List<Vector2>();
        public List<Vector2> outerOutline = new List<Vector2>();

        public ScaleType type = ScaleType.Scale;

        public ScaleShape(List<Vector2> outline) {
            baseOutline = outline;
        }
    }
}
