/*
 * A plain data holder listing the grid cells a building covers.
 */
using Data.ProgressionPrototype.Tilemap;
using UnityEngine;

namespace BeastBreaker.Roguelike.RogueMovement
{
    public class Building
    {
        public Vector2Int[] cellCoords;
    }
}
