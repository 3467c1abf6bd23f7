/*
 * Builds a city grid from a MapGenerator by random generation, retried up to MAX_GENERATE_ATTEMPTS
 * times. Each attempt sizes the map, applies the spawn rules and their post-rules, then checks
 * that every non-blocking cell can reach an exit. Placement and route failures throw
 * MapGenerationException, which the constructor logs and retries. Rule configuration errors throw
 * a plain Exception and end construction. GetCell, IsInBounds, IsOccupied, HasRouteTo and
 * BuildTileAdjacencyMatrix serve both generation and the code that reads the finished map.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BeastBreaker.Roguelike.Data;
using BeastBreaker.Roguelike.Prototype;

using Data.ProgressionPrototype.Tilemap;

using Galnefen;
using Galnefen.State;

using UnityEngine;

namespace BeastBreaker.Roguelike.RogueMovement
{
    [Serializable]
    public class CityMapSave
    {
        public int width;
        public int height;
        public List<CellSave> cells;
        public bool isValid;
    }
    public class CityMap : GameStateData<CityMapSave>
    {
        /// <summary>
        /// Caps generation attempts in the constructor. MAX_PLACE_ATTEMPTS caps the random
        /// positions tried for one spawn before the whole attempt fails.
        /// </summary>
        public const int MAX_GENERATE_ATTEMPTS = 150;
        public const int MAX_PLACE_ATTEMPTS = 50;

        public int width;
        public int height;
        public List<Cell> cells;
        public bool isValid;

        public int size => width * height;
        public bool isOddWidth => width % 2 != 0;

        public CityMap()
        {

        }
        /// <summary>
        /// isValid is set only when Generate finishes, so the loop stops at the first full success.
        /// If every attempt fails, the map keeps the partial width, height and cells of the last
        /// attempt and isValid stays false.
        /// </summary>
        public CityMap(MapGenerator generator)
        {

            int attempts = 0;
            do
            {
                try
                {
                    Generate(generator);
                }
                catch (Exception e)
                {
                    // Rule configuration errors from Generate are plain Exceptions, so they are
                    // rethrown here rather than retried.
                    if (e is MapGenerationException)
                    {
                        Debug.LogWarning($"Generation Attempt #{attempts} Failed: {e}");
                    }
                    else
                    {
                        throw e;
                    }
                }

                // Counted after each attempt, so a success on the first try is logged as 1
                // attempt.
                attempts++;
            }
            while (!isValid && attempts < MAX_GENERATE_ATTEMPTS);
            

            if (!isValid)
            {
                Debug.LogError("Failed to generate city after maximum attempts!");
            }
            else
            {
                Debug.Log($"City generation succeeded after {attempts} attempts!");
            }
        }


        public delegate bool BuildTileAdjacencyMatrixDelegate(Cell neighbor);

        /// <summary>
        /// Runs a breadth-first search from coords. The start cell is expanded whatever it holds. A
        /// neighbour whose activity type matches returns true even if it blocks; otherwise blocking
        /// and warning cells are not crossed. coords must be on the map, since GetCell returns null
        /// off it. Example: an exit two cells east with an open cell between returns true on the
        /// second step, but the same exit behind a column of walls returns false.
        /// </summary>
        public bool HasRouteTo(Vector2Int coords, ActivityType activityType)
        {
            var cell = GetCell(coords);
            if (cell.activityType == activityType) return true;

            var open = new List<Cell>();
            var closed = new List<Cell>();

            open.Add(cell);

            while (open.Count > 0)
            {
                var node = open[0];

                for (int i = 0; i < VoHelp2D.orthDirs.Length; i++)
                {
                    var loc = node.coords + VoHelp2D.orthDirs[i];
                    if (IsInBounds(loc) == false) continue;

                    var newCell = GetCell(loc);

                    if (newCell.activityType == activityType) return true;
                    if (newCell.isBlocking || newCell.isWarning) continue;
                    // The open and closed lists keep each cell from being queued twice.
                    if (open.Contains(newCell) || closed.Contains(newCell)) continue;

                    open.Add(newCell);
                }


                open.RemoveAt(0);
                closed.Add(node);
            }

            return false;
        }

        /// <summary>
        /// Checks the four orthogonal neighbours for the exact ActivityData given, skipping
        /// neighbours off the map.
        /// </summary>
        public bool IsAdjacentTo(Vector2Int coords, ActivityData activityData)
        {
            for (int i = 0; i < VoHelp2D.orthDirs.Length; i++)
            {
                var loc = coords + VoHelp2D.orthDirs[i];
                if (IsInBounds(loc) == false) continue;

                var d = GetCell(loc).activity;
                if (d == activityData) return true;
            }

            return false;
        }

        public Cell GetCell(int x, int y) => GetCell(new Vector2Int(x, y));
        /// <summary>
        /// Returns null for coordinates off the map, so callers that dereference the result must
        /// stay in bounds.
        /// </summary>
        public Cell GetCell(Vector2Int coords)
        {
            if (IsInBounds(coords) == false)
            {
                return null;
            }
            var index = VoHelp.OneDee(coords, width);

            if (index < 0 || index >= size)
            {
                return null;
            }

            return cells[index];
        }

        /// <summary>
        /// Builds a four-direction mask, skipping the diagonals and the centre. A side's flag is
        /// set when its neighbour passes comparer or lies off the map. Example: a sand cell at
        /// (0,0) with sand to the east and a plain cell to the north gets West, South and East but
        /// not North.
        /// </summary>
        public TileAdjacencyMatrix BuildTileAdjacencyMatrix(Vector2Int coords, BuildTileAdjacencyMatrixDelegate comparer)
        {
            var tileIndex = TileAdjacencyMatrix.None;

            for (var y = -1; y <= 1; y++)
            {
                for (var x = -1; x <= 1; x++)
                {
                    var neighbor = GetCell(coords + new Vector2Int(x, y));
                    if (x == 0 && y == 0) continue;
                    if (x != 0 && y != 0) continue;

                    if (neighbor != null && comparer(neighbor) == false)
                        continue;

                    if (x == -1) tileIndex |= TileAdjacencyMatrix.West;
                    if (x == 1) tileIndex |= TileAdjacencyMatrix.East;
                    if (y == -1) tileIndex |= TileAdjacencyMatrix.South;
                    if (y == 1) tileIndex |= TileAdjacencyMatrix.North;
                }
            }

            return tileIndex;
        }

        /// <summary>
        /// Coordinates must be on the map, because GetCell returns null off it.
        /// </summary>
        public bool IsOccupied(Vector2Int coords)
        {
            return GetCell(coords).activity != null;
        }

        public bool IsInBounds(Vector2Int coords)
        {
            return
                coords.x >= 0 &&
                coords.y >= 0 &&
                coords.x < width &&
                coords.y < height;
        }

        /// <summary>
        /// Overwrites width, height and cells on every call. Cells are created in flat index order,
        /// with coordinates taken from VoHelp.TwoDee.
        /// </summary>
        private void Generate(MapGenerator generator)
        {
            width = generator.width.Pick();
            height = generator.height.Pick();

            cells = new List<Cell>();

            for (var i = 0; i < size; i++)
            {
                cells.Add(new Cell
                {
                    coords = VoHelp.TwoDee(i, width)
                });
            }

            foreach (var rule in generator.spawnRules)
            {
                // Configuration checks: positions must lie strictly between -width and width, and
                // between -height and height; these ranges reach PickWrapped together with the map
                // size. A broken check throws a plain Exception, which the constructor does not
                // retry.
                if (rule.contents == null) throw new Exception($"({generator.name}): Was passed Spawn Rule '{rule.name}' with null contents!");
                if (rule.xPosition.max >= width) throw new Exception($"({generator.name}): '{rule.name}' xPosition max is greater than width!");
                if (rule.xPosition.min >= width) throw new Exception($"({generator.name}): '{rule.name}' xPosition min is greater than width!");

                if (rule.xPosition.min <= -width) throw new Exception($"({generator.name}): '{rule.name}' xPosition min is less than -width!");
                if (rule.xPosition.max <= -width) throw new Exception($"({generator.name}): '{rule.name}' xPosition max is less than -width!");

                if (rule.yPosition.max >= height) throw new Exception($"({generator.name}): '{rule.name}' yPosition max is greater than height!");
                if (rule.yPosition.min >= height) throw new Exception($"({generator.name}): '{rule.name}' yPosition min is greater than height!");

                if (rule.yPosition.min <= -height) throw new Exception($"({generator.name}): '{rule.name}' yPosition min is less than -height!");
                if (rule.yPosition.max <= -height) throw new Exception($"({generator.name}): '{rule.name}' yPosition max is less than -height!");

                // Spawn N times
                if (rule.requiresMindmapUnlock == false || RoguelikeToolbox.I.gameState.metaState.IsNodeUnlocked(rule.mindmapNode))
                {

                
                    // Reached only for rules that need no unlock or whose mindmap node is unlocked
                    // in the meta state. The count is picked once per rule per attempt.
                    var spawnCount = rule.count.Pick();
                
                    for (var i = 0; i < spawnCount; i++)
                    {                        
                        Vector2Int coords = Vector2Int.zero;
                        var placeAttempts = 0;
                        var validPlace = false;
                        do
                        {
                            // Tries up to MAX_PLACE_ATTEMPTS random positions. A position is
                            // rejected when it is occupied, or when disableAdjacentCopies is set
                            // and an orthogonal neighbour already holds the same contents.
                            coords = new Vector2Int(rule.xPosition.PickWrapped(width), rule.yPosition.PickWrapped(height));
                            placeAttempts++;

                            validPlace = IsOccupied(coords) == false;
                            if (rule.disableAdjacentCopies && IsAdjacentTo(coords, rule.contents))
                            {
                                validPlace = false;
                            }
                        }
                        while (!validPlace && placeAttempts < MAX_PLACE_ATTEMPTS);

                        // Reaching the limit throws MapGenerationException, so the constructor
                        // discards this map and starts a new attempt.
                        if (placeAttempts >= MAX_PLACE_ATTEMPTS)
                        {
                            throw new MapGenerationException($"({generator.name}): Failed to place '{rule.name}'! Failing attempt.");
                        }

                        GetCell(coords).SetActivity(rule.contents);

                        // Post-Rules
                        if (rule.funnel)
                        {
                            // vertical
                            for (var j = 0; j < height; j++)
                            {
                                // Funnel fills every unoccupied cell in the spawn's column with
                                // the generator's wall, so only occupied cells stay open in that
                                // column.
                                var c = new Vector2Int(coords.x, j);
                                if (IsOccupied(c))
                                    continue;

                                GetCell(c).SetActivity(generator.wall);
                            }
                        }

                        if (rule.spawnAdjacent != null)
                        {
                            var spawns = 0;
                            // Shuffles the neighbour directions so that Surround and BlockPath
                            // fill them in random order.
                            var dirs = VoHelp.ShuffleList(new List<Vector2Int>(VoHelp2D.orthDirs));
                            switch (rule.spawnAdjacentBehavior)
                            {
                                case MapGenerator.SpawnRule.SpawnAdjacentBehavior.Surround:

                                    foreach (var dir in dirs)
                                    {
                                        var loc = coords + dir;

                                        if (IsInBounds(loc) == false) continue;
                                        if (IsOccupied(loc)) continue;

                                        GetCell(loc).SetActivity(rule.spawnAdjacent);
                                        spawns++;

                                        // The limit is checked after placing, so at least one free
                                        // neighbour is filled even when maxAdjacentSpawns is zero
                                        // or less.
                                        if (spawns >= rule.maxAdjacentSpawns)
                                            break;
                                    }
                                    break;
                                case MapGenerator.SpawnRule.SpawnAdjacentBehavior.SpawnLeft:
                                case MapGenerator.SpawnRule.SpawnAdjacentBehavior.SpawnRight:

                                    var sLoc = coords;
                                    if (rule.spawnAdjacentBehavior == MapGenerator.SpawnRule.SpawnAdjacentBehavior.SpawnLeft)
                                    {
                                        sLoc -= Vector2Int.right;
                                    }
                                    else
                                    {
                                        sLoc += Vector2Int.right;

                                    }

                                    // This continue applies to the enclosing loop and moves on to
                                    // the rule's next spawn. The single left or right cell is
                                    // filled only if it is on the map and free.
                                    if (IsInBounds(sLoc) == false) continue;
                                    if (IsOccupied(sLoc)) continue;

                                    GetCell(sLoc).SetActivity(rule.spawnAdjacent);

                                    break;
                                case MapGenerator.SpawnRule.SpawnAdjacentBehavior.BlockPath:

                                    // BlockPath marks the host, and each neighbour it fills, as
                                    // tempBlocking so HasRouteTo treats them as walls while the
                                    // other neighbours are tested. A free neighbour that can still
                                    // reach a Spawn cell gets spawnAdjacent until
                                    // maxAdjacentSpawns is reached, and after that a wall.
                                    // Neighbours with no such route stay empty. The flags are
                                    // cleared once all directions are done.
                                    var cellCache = new List<Cell>();
                                    var host = GetCell(coords);
                                    host.tempBlocking = true;
                                    cellCache.Add(host);
                                    foreach (var dir in dirs)
                                    {
                                        var loc = coords + dir;

                                        if (IsInBounds(loc) == false) continue;
                                        if (IsOccupied(loc)) continue;
                                        if (HasRouteTo(loc, ActivityType.Spawn))
                                        {
                                            if (spawns < rule.maxAdjacentSpawns)
                                            {
                                                var cell = GetCell(loc);
                                                cell.SetActivity(rule.spawnAdjacent);
                                                cell.tempBlocking = true;
                                                cellCache.Add(cell);
                                                spawns++;
                                                continue;
                                            }

                                            // backup behavior.
                                            GetCell(loc).SetActivity(generator.wall);
                                        }

                                    }

                                    foreach (var cell in cellCache)
                                    {
                                        cell.tempBlocking = false;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            // Every non-blocking cell must reach an exit; one failure throws
            // MapGenerationException and triggers a retry, so isValid is set only when all pass.
            foreach (var cell in cells)
            {
                if (cell.isBlocking) continue;
                if (HasRouteTo(cell.coords, ActivityType.Exit) == false)
                {
                    throw new MapGenerationException($"({generator.name}): Failed to find valid path to exit for all cells!");
                }
            }

            isValid = true;
        }
    }
    /// <summary>
    /// The only exception type the constructor catches and retries.
    /// </summary>
    public class MapGenerationException : Exception
    {
        public MapGenerationException(string error) : base(error) { }
    }
}
