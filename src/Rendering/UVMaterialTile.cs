/*
 * UVMaterial variant for a tile GameObject that runs in both edit and play mode and exposes its
 * Tile component through a lazily cached lookup.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Rendering;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BeastBreaker.Rendering
{
    [ExecuteAlways, RequireComponent(typeof(Tile))]
    public class UVMaterialTile : UVMaterial
    {
        Tile _tile;
        public Tile tile
        {
            get 
            {
                // Unity's null check also treats a destroyed cached component as null, so the
                // component is looked up again.
                if (_tile == null)
                {
                    _tile = GetComponent<Tile>();
                }
                return _tile;
            }
        }
    }
}
