/*
 * Holds a map's width, height, a flat ActivityData array and a validity flag, all settable only
 * inside the class; size is width times height.
 */
using UnityEngine;

using BeastBreaker.Roguelike.Prototype;

namespace BeastBreaker.Roguelike.RogueMovement
{
    public class Map
    {
        public int width { get; private set; }
        public int height { get; private set; }

        public ActivityData[] grid { get; private set; }

        public bool isValid { get; private set; }

        public int size => width * height;

        public Map(MapGenerator generator, int attempts = 0)
        {

        }
    }
}
