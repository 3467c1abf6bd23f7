/*
 * Serializable data saying whether a list of layers is added or removed, with an integer priority.
 */
using System.Collections.Generic;

namespace BeastBreaker
{
    [System.Serializable]
    public class CollisionModifier
    {
        public enum Type
        {
            Add,
            Remove
        }

        public Type type;
        public int priority;
        public List<GameLayer> layers;
    }
}
