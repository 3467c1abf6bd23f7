/*
 * Base for scale layouts: each subclass turns a generator's settings into outline polygons and may
 * draw its own gizmos.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Beasts.ScalePattern
{
    public abstract class ScalePattern
    {
        public abstract List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator);

        public virtual void OnDrawGizmos(Transform transform) {
            
        }
    }
}
