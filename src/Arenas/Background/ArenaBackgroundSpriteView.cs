/*
 * Displays one sprite drawn at random from a brush definition.
 */
using UnityEngine;

namespace BeastBreaker.Arenas.Background
{
    public class ArenaBackgroundSpriteView : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteRenderer;

        public void Initialize(ArenaBackgroundBrushDefinition definition)
        {
            // The integer overload of Random.Range excludes its maximum, so every index can be
            // drawn. An empty array makes index 0 out of range.
            spriteRenderer.sprite = definition.sprites[Random.Range(0, definition.sprites.Length)];
        }
    }
}
