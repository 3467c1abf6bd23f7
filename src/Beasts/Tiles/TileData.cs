/*
 * Holds a tile's editable gameplay settings, such as type, redirect target, base health and grind
 * and vital flags. In edit mode only, it copies baseHealth into a child health display's text
 * whenever inspector values change.
 */
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    [SelectionBase, DisallowMultipleComponent]
    public class TileData : MonoBehaviour
    {
        public TileType type;

        public bool isRedirect = false;
        [ShowIfBool("isRedirect")]
        public TileData redirectTarget;

        [HideIfBool("isRedirect")]
        public int baseHealth = 1;

        public bool isGrindable;

        [HideInInspector]
        public bool isVital;

        /// <summary>
        /// Looked up with GetComponent on every access rather than cached.
        /// </summary>
        public Tile tile => GetComponent<Tile>();
        public Entity entity => GetComponent<Entity>();

        private void OnValidate()
        {

            if (Application.isPlaying)
            {
                return;
            }

            BeastHealthDisplay display = gameObject.GetComponentInChildren<BeastHealthDisplay>();
            if (display != null)
            {
                display.text.text = baseHealth.ToString();
            }
        }
    }
}
