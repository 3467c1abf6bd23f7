/*
 * Displays one Cell at its grid coordinates. It redraws the tile, warning marker, sand auto-tile
 * and activity icon whenever the cell raises either change event. ShowCell subscribes to those
 * events and ClearCell, which also runs on disable, unsubscribes them. Pointer enter and exit are
 * passed on as events carrying the cell.
 */
using System;

using BeastBreaker.Roguelike.Prototype;

using DG.Tweening;

using UnityEngine;
using UnityEngine.EventSystems;

namespace BeastBreaker.Roguelike.RogueMovement
{
    public class CellView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Cell cell { get; private set; }
        public CityMap grid { get; private set; }

        public AutoTileSpriteView sandView;
        public GameObject warningView;
        public CellTileView tileView;
        public SpriteRenderer activityView;

        public event Action<Cell> onMouseEnter;
        public event Action<Cell> onMouseExit;

        private void OnDisable()
        {
            ClearCell();
        }

        public void ShowCell(CityMap grid, Cell cell)
        {
            this.cell = cell;
            this.grid = grid;

            transform.localPosition = new Vector3(cell.coords.x, cell.coords.y);

            name = $"Cell_{cell.coords}";
            UpdateView();

            cell.onWarningChange += UpdateView;
            cell.onContentsChange += UpdateView;
        }

        public void ClearCell()
        {
            if (cell == null) return;

            cell.onWarningChange -= UpdateView;
            cell.onContentsChange -= UpdateView;

            this.cell = null;
        }

        private void UpdateView()
        {
            // SetTile switches the tile object on for any non-null tile, so the wall check is
            // repeated afterwards to keep it hidden on non-wall cells.
            tileView.gameObject.SetActive(cell.isWall);
            tileView.SetTile(cell.tile);
            if (!cell.isWall) tileView.gameObject.SetActive(false);
            warningView.SetActive(cell.isWarning);
            sandView.SetVisible(cell.isSand);

            if (cell.isSand)
            {
                // Sand and wall neighbours count as joined, and so do neighbours off the map, so
                // sand at the map edge connects outward.
                var index = grid.BuildTileAdjacencyMatrix(cell.coords, (neighbor) =>
                {
                    return neighbor.isSand || neighbor.isWall;
                });
                sandView.Refresh(index);
            }

            activityView.sprite = cell.activity != null ? cell.activity.icon : null;
            activityView.color = cell.activity != null ? cell.activity.iconColor : Color.white;
            // Icons are hidden on sand, although the sprite and colour are still assigned.
            activityView.enabled = !cell.isSand;
        }

        public void OnPointerEnter(PointerEventData eventData) => onMouseEnter?.Invoke(cell);
        public void OnPointerExit(PointerEventData eventData) => onMouseExit?.Invoke(cell);

    }
}
