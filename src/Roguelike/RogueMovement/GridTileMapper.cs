/*
 * Assigns tiles from a tileset to wall cells that have none. Each candidate cell keeps its valid
 * tiles ordered by priority. A randomly chosen cell takes its first option and stamps that tile's
 * footprint. All candidates are then revalidated, and the loop repeats until none remain with no
 * tile and at least one option.
 */
using System.Linq;

using BeastBreaker.Roguelike.Prototype;

using UnityEngine;
using Data.ProgressionPrototype.Tilemap;
using System.Collections.Generic;
using Galnefen;

namespace BeastBreaker.Roguelike.RogueMovement
{
    public class GridTileMapper
    {
        private class CellData
        {
            public readonly Cell cell;
            public readonly List<TileDefinition> options;

            public CellData(Cell cell, IEnumerable<TileDefinition> tiles)
            {
                this.cell = cell;

                // Highest priority comes first, with tiles of equal priority shuffled, so
                // options[0] is a random pick among the top-priority tiles.
                options = tiles.GroupBy(x => x.priority)
                    .OrderByDescending(x => x.Key)
                    .SelectMany(x =>
                    {
                        return x.ToList().ShuffleList();
                    })
                    .ToList();
            }
        }

        private readonly CityMap grid;
        private readonly TilesetDefinition tileset;

        public GridTileMapper(CityMap grid, TilesetDefinition tileset)
        {
            this.grid = grid;
            this.tileset = tileset;
        }

        public void Execute()
        {
            var allCells = grid.cells
                .Where(x => x.isWall && x.tile == null)
                .Select(x => new CellData(x, tileset.tiles))
                .ToList();


            foreach (var cell in allCells)
            {
                cell.options.RemoveAll(x => x.IsValidPosition(grid, cell.cell.coords) == false);
            }
            allCells.RemoveAll(x => x.options.Count == 0);


            while (allCells.Count > 0)
            {
                // This local shadows the map field, which is reached as this.grid below.
                var grid = allCells.PickRandom();
                var tile = grid.options[0];

                grid.options.Remove(tile);

                // Assemble
                var coords = grid.cell.coords;
                var firstDone = false;
                // The footprint runs from the cell's coordinates toward +x and +y over tile.size.
                // The origin cell gets the tile, every other covered cell still without a tile
                // gets tileset.empty, and cells off the map are skipped. Example: a 2 by 1 tile at
                // (4,7) sets (4,7) to the tile and (5,7) to empty.
                for (var y = coords.y; y < coords.y + tile.size.y; y++)
                {
                    for (var x = coords.x; x < coords.x + tile.size.x; x++)
                    {
                        var baseCell = this.grid.GetCell(x, y);
                        if (baseCell != null)
                        {
                            if (baseCell.tile == null)
                            {
                                if (y == coords.y && x == coords.x && firstDone == false)
                                {
                                    baseCell.SetTile(tile);
                                    firstDone = true;
                                }
                                else
                                {
                                    baseCell.SetTile(tileset.empty);
                                }
                                // mark as done.
                            }


                        }
                    }
                }

                // Each pass gives the picked cell a tile, so the clean step always removes it and
                // the loop ends.
                foreach (var cell in allCells)
                {
                    cell.options.RemoveAll(x => x.IsValidPosition(this.grid, cell.cell.coords) == false);
                }

                // clean
                allCells.RemoveAll(x => x.options.Count == 0 || x.cell.tile != null);
            }

        }
    }

}
