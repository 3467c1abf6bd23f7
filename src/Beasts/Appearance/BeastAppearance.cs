/*
 * Chooses materials for each tile of a beast from its appearance data and pushes them onto the
 * tiles. PropagateAllMaterials finds the tile data in its children, picks a material set by tile
 * type and hands it to PropagateMaterials. That method passes the set to a BeastTileAppearance on
 * the tile, adding one if needed. Setting coreBarrierMaterial overrides both the core and barrier
 * sets.
 */
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Beasts.Appearance
{
    public class BeastAppearance : MonoBehaviour
    {
        public BeastAppearanceData data;
        public Material coreBarrierMaterial;

        /// <summary>
        /// With coreBarrierMaterial set, core and barrier tiles both get the same pair: that
        /// material inside and the data's barrier mortar. A new set is built on every read.
        /// </summary>
        public BeastTileMaterials coreMaterials
        {
            get
            {
                if (coreBarrierMaterial == null)
                    return data.coreMaterials;
                else
                    return new BeastTileMaterials { innerMaterial = coreBarrierMaterial, mortarMaterial = data.barrierMortarMaterial };
            }
        }

        public BeastTileMaterials barrierMaterials
        {
            get
            {
                if (coreBarrierMaterial == null)
                    return data.barrierMaterials;
                else
                    return new BeastTileMaterials { innerMaterial = coreBarrierMaterial, mortarMaterial = data.barrierMortarMaterial };
            }
        }

        public void PropagateMaterials(Tile tile, BeastTileMaterials materials)
        {
            // Reusing an existing component keeps whatever materials it already holds, and those
            // decide which propagated materials it applies.
            if (tile.TryGetComponent(out BeastTileAppearance existingAppearance))
                existingAppearance.OnPropagateMaterials(materials, data);
            else
                tile.gameObject.AddComponent<BeastTileAppearance>().OnPropagateMaterials(materials, data);
        }

        public void PropagateAllMaterials()
        {
            // Only active children are found, because the overload that includes inactive objects
            // is not used.
            TileData[] tileData = GetComponentsInChildren<TileData>();

            foreach (TileData data in tileData)
            {
                Tile tile = data.tile;

                if (tile == null)
                    continue;

                // The loop variable data hides the field, so the appearance data is reached
                // through this.data; tile types without a case are left untouched.
                switch (data.type)
                {
                    case TileType.Scale:
                        {
                            PropagateMaterials(tile, this.data.scaleMaterials);

                            BeastHealthDisplay display = tile.healthDisplay;

                            // A scale tile without a health display gets only the material change.
                            if (display != null)
                                display.text.color = this.data.scaleHealthColor;

                            break;
                        }

                    case TileType.Core:
                        PropagateMaterials(tile, this.coreMaterials);
                        break;

                    case TileType.Barrier:
                        PropagateMaterials(tile, this.barrierMaterials);
                        break;

                    case TileType.Breakable:
                        PropagateMaterials(tile, this.data.breakableMaterials);
                        break;
                }
            }
        }
    }
}
