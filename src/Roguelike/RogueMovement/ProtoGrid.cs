/*
 * Holds the roguelike movement grid as a flat list of cells built from a randomly picked map
 * template, and answers cell lookups and exit-reachability queries on it. ProtoGridSave mirrors
 * its fields for saving. Cells are converted between flat index and coordinates with OneDee and
 * TwoDee using the width. GetCell returns null for any coordinate outside the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galnefen;
using Galnefen.State;

namespace BeastBreaker.Roguelike.RogueMovement
{
  [Serializable]
  public class ProtoGridSave
  {
    public int width = 0;
    public int height = 0;
    public List<CellSave> cells = null;
    public bool isValid = false;
  }

  [Serializable]
  public class GenerateGridOptions
  {
    public List<MapGenerator> mapTemplates = null;
  }

  public class ProtoGrid : GameStateData<ProtoGridSave>
  {
    public int width = 0;
    public int height = 0;

    public List<Cell> cells = null;
    public bool isValid = false;

    /// <summary>
    /// For example, a 5 by 4 grid has 20 cells, indexed 0 to 19.
    /// </summary>
    public int size
    { get { return width * height; } }

    public bool isOddWidth
    { get { return width % 2 != 0; } }

    public ProtoGrid()
    {
    }

    public ProtoGrid(GenerateGridOptions options)
    {
      Map map = new Map(options.mapTemplates.PickRandom());

      if (!map.isValid)
      {
        // On an invalid map the grid keeps width and height at 0, cells null and isValid false.
        return;
      }

      this.width = map.width;
      this.height = map.height;
      this.cells = new List<Cell>(this.size);

      for (int i = 0; i < this.size; i++)
      {
        // Each cell's coordinates come from its flat index through TwoDee with the width, matching
        // the OneDee lookup in GetCell.
        this.cells.Add(new Cell()
        {
          coords = i.TwoDee(width),
          activity = map.grid[i]
        });
      }

      this.isValid = map.isValid;
    }

    /// <summary>
    /// Breadth-first search from coords, using fringe as a queue. A neighbour is queued only if it
    /// is not blocking, not a warning, and not already queued or checked. Returns true as soon as
    /// any in-bounds orthogonal neighbour is an exit. The start cell itself is never tested as an
    /// exit.
    /// </summary>
    public bool HasRouteToExit(Vector2Int coords)
    {
      List<Cell> fringe = new List<Cell>();
      List<Cell> checkedCells = new List<Cell>();

      fringe.Add(this.GetCell(coords));

      while (fringe.Count > 0)
      {
        Cell current = fringe[0];

        foreach (Vector2Int dir in VoHelp2D.orthDirs)
        {
          Vector2Int step = current.coords + dir;

          if (this.IsInBounds(step))
          {
            Cell stepCell = this.GetCell(step);

            if (stepCell.isExit)
            {
              return true;
            }
            else if (
               !stepCell.isBlocking
               && !stepCell.isWarning
               && !fringe.Contains(stepCell)
               && !checkedCells.Contains(stepCell)
            )
            {
              fringe.Add(stepCell);
            }
          }
        }

        fringe.RemoveAt(0);
        checkedCells.Add(current);
      }

      return false;
    }

    public Cell GetCell(int x, int y)
    {
      return this.GetCell(new Vector2Int(x, y));
    }

    public Cell GetCell(Vector2Int coords)
    {
      if (!this.IsInBounds(coords))
      {
        return null;
      }

      int index = coords.OneDee(width);

      // Checks the flat index as well, after the coordinate bounds test above.
      if (index < 0 || index >= this.size)
      {
        return null;
      }

      return this.cells[index];
    }

    public bool IsInBounds(Vector2Int coords)
    {
      if (coords.x < 0 || coords.x >= width || coords.y < 0 || coords.y >= height)
      {
        return false;
      }

      return true;
    }
  }
}
