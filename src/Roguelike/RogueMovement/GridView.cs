/*
 * Binds a CityMap to pooled CellViews. SetGrid despawns every CellView in the pool and drops its
 * pointer handlers. It then spawns and shows one view per cell in list order, with handlers
 * attached.
 */
using BeastBreaker.Roguelike.Prototype;

using UnityEngine;

namespace BeastBreaker.Roguelike.RogueMovement
{
    public class GridView : MonoBehaviour
    {
        public CityMap grid { get; private set; }
        /// <summary>
        /// Spans the map from the origin, one unit per cell.
        /// </summary>
        public Rect rect => new Rect(0, 0, grid.width, grid.height);

        public ObjectPool cellPool;

        public void SetGrid(CityMap grid)
        {
            this.grid = grid;

            foreach (var view in cellPool.DespawnAll<CellView>())
            {
                view.onMouseEnter -= OnMouseEnterCell;
                view.onMouseExit -= OnMouseExitCell;
            }

            for (int i = 0; i < grid.size; i++)
            {
                var cell = cellPool.Spawn<CellView>();
                cell.ShowCell(grid, grid.cells[i]);
                cell.onMouseEnter += OnMouseEnterCell;
                cell.onMouseExit += OnMouseExitCell;
            }
        }

        private void OnMouseEnterCell(Cell cell)
        {

        }
        private void OnMouseExitCell(Cell cell)
        {

        }
    }
}
