/*
 * Shows one auto-tile. Refresh asks the tile definition for the sprite that matches a neighbor
 * adjacency matrix, then applies its sprite, flips and z rotation. SetVisible turns the whole
 * object on or off.
 */
using Galnefen.Attributes;
using Data.ProgressionPrototype.Tilemap;
using UnityEngine;

namespace BeastBreaker.Roguelike.RogueMovement
{
    public class AutoTileSpriteView : MonoBehaviour
    {
        [SerializeField][Cached] private SpriteRenderer spriteRenderer;
        [SerializeField] private AutoTileDefinition tile;

        public void Refresh(TileAdjacencyMatrix matrix)
        {
            var sprite = tile.GetSpriteInfo(matrix);
            spriteRenderer.sprite = sprite.sprite;
            spriteRenderer.flipX = sprite.flipH;
            spriteRenderer.flipY = sprite.flipV;
            // The rotation is set as an absolute value, so repeated Refresh calls don't add up.
            spriteRenderer.transform.rotation = Quaternion.Euler(0, 0, sprite.rotation);
        }

        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }
}
