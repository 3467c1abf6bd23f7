/*
 * Groups a list of buildings into one block. It gathers every building's cell coordinates into one
 * list and records the largest x and y among them. The copy constructor builds separate Building
 * objects, each with its own coordinate array, so editing a copy's cells leaves the source block
 * unchanged.
 */
using System.Collections.Generic;

using UnityEngine;

namespace BeastBreaker.Roguelike.RogueMovement
{
    public class BuildingBlock
    {
        public List<Building> buildings { get; private set; }
        public List<Vector2Int> cellCoords { get; private set; }

        /// <summary>
        /// Holds the largest x among the cells, not a count of cells: cells (0,0) and (2,1) give
        /// width 2 and height 1. Both values start at 0, so negative coordinates never lower them.
        /// </summary>
        public int width { get; private set; }
        public int height { get; private set; }

        public BuildingBlock(List<Building> buildings)
        {
            this.buildings = buildings;

            cellCoords = new List<Vector2Int>();
            foreach (var b in buildings)
            {
                cellCoords.AddRange(b.cellCoords);
            }

            foreach (var coords in cellCoords)
            {
                width = Mathf.Max(width, coords.x);
                height = Mathf.Max(height, coords.y);
            }
        }

        public BuildingBlock(BuildingBlock copyBlock)
        {
            buildings = new List<Building>();
            foreach (var building in copyBlock.buildings)
            {

                int size = building.cellCoords.Length;
                Building copy = new Building();
                copy.cellCoords = new Vector2Int[size];
                System.Array.Copy(building.cellCoords, copy.cellCoords, size);
                buildings.Add(copy);
            }

            cellCoords = new List<Vector2Int>();
            cellCoords.AddRange(copyBlock.cellCoords);

            width = copyBlock.width;
            height = copyBlock.height;
        }
    }
}
