using System;

namespace Data.ProgressionPrototype.Tilemap
{
    /// <summary>
    /// The sides of a map tile that join a matching neighbour, one bit each.
    /// </summary>
    [Flags]
    public enum TileAdjacencyMatrix
    {
        None = 0,
        North = 1,
        East = 2,
        South = 4,
        West = 8
    }
}
