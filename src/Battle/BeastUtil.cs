/*
 * Breadth-first walk over a beast's tile adjacency matrix that lazily yields tiles ring by ring
 * outward from a start tile.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using System.Collections.Generic;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle
{
public static class BeastUtil
{
    public delegate bool TileFilter(Tile tile);

    /// <summary>
    /// Yields the start tile first, then rings up to range steps away, so with range 1 that is the
    /// start tile and its direct neighbours. Inactive tiles, and tiles for which filter returns
    /// true, are neither yielded nor walked through.
    /// </summary>
    public static IEnumerable<Tile> GetAdjacentTiles(Beast beast, Tile tile, int range = 1, TileFilter filter = null)
    {
        Queue<Tile> next = new Queue<Tile>();
        HashSet<Tile> processed = new HashSet<Tile>();

        next.Enqueue(tile);
        processed.Add(tile);

        TileAdjacencyMatrix matrix = beast.tileAdjacencyMatrix;
        for (int setsProcessed = 0; setsProcessed <= range && next.Count > 0; setsProcessed++)
        {
            Queue<Tile> current = next;
            next = new Queue<Tile>();
            while (current.Count > 0)
            {
                Tile currentTile = current.Dequeue();
                yield return currentTile;
                foreach (var tileToAdd in matrix.GetAdjacentTiles(currentTile))
                {
                    if (!processed.Contains(tileToAdd) && tileToAdd.gameObject.activeInHierarchy)
                    {
                        if (filter == null || !filter(tileToAdd))
                        {
                            next.Enqueue(tileToAdd);
                            processed.Add(tileToAdd);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The same walk, limited to ten steps from the start tile.
    /// </summary>
    public static IEnumerable<Tile> GetAllConnectedTiles(Beast beast, Tile tile)
    {
        return GetAdjacentTiles(beast, tile, 10);
    }
}
}
