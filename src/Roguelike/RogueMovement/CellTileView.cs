/*
 * Shows a tile's sprite on a SpriteRenderer and hides the whole object when given no tile. A
 * defaultTile set in the inspector is applied in Awake.
 */
using Data.ProgressionPrototype.Tilemap;
using BeastBreaker.Roguelike.Prototype;

using Galnefen;
using Galnefen.Attributes;

using DG.Tweening;

using UnityEngine;

namespace BeastBreaker.Roguelike.RogueMovement
{
    public class CellTileView : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteRenderer = null;
        [SerializeField] private TileDefinition defaultTile = null;

        private void Awake()
        {
            if (defaultTile != null)
            {
                SetTile(defaultTile);
            }
        }

        public void SetTile(TileDefinition tile)
        {
            // A null tile only hides the object and leaves the previous sprite in place.
            gameObject.SetActive(tile != null);
            if (tile != null)
            {
                spriteRenderer.sprite = tile.sprite;
            }
        }
    }
}
