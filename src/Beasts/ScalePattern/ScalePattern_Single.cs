/*
 * Treats the whole soft outline as one scale: the result holds a single outline, a copy of the
 * generator's soft outline points.
 */
using System.Collections.Generic;
using UnityEngine;
using Galnefen;
using Debug = UnityEngine.Debug;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePattern_Single : ScalePattern
    {
        public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator)
        {
            List<List<Vector2>> result = new();
            result.Add(new List<Vector2>(generator.softOutline.points));
            return result;
        }
    }
}
