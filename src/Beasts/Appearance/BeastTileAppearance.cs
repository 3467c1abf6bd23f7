/*
 * Applies a beast tile's materials to the meshes of its Tile component and regenerates them.
 * OnPropagateMaterials takes materials sent from BeastAppearance, while ApplyMaterials reapplies
 * the materials stored on this component. Both set each mesh's material through ApplyMaterial.
 */
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Beasts.Appearance
{
    [RequireComponent(typeof(Tile))]
    public class BeastTileAppearance : MonoBehaviour
    {
        public BeastTileMaterials materials;
        public Material exteriorMortarMaterial;

        public BeastAppearanceData appearanceData;

        public void OnPropagateMaterials(BeastTileMaterials newMaterials, BeastAppearanceData appearanceData)
        {
            Tile tile = GetComponent<Tile>();

            if (materials == null)
                this.materials = new BeastTileMaterials();

            // A material already set on this component blocks the propagated one for that slot.
            // When the slot is empty, the new material is put on the meshes but not written into
            // materials, so the slot stays open on later calls.
            if (!materials.innerMaterial)
                if (newMaterials.innerMaterial) ApplyMaterial(tile.innerTile, newMaterials.innerMaterial);

            if (!materials.mortarMaterial)
                if (newMaterials.mortarMaterial) foreach (MeshGenerator curTile in tile.interiorMortars) ApplyMaterial(curTile, newMaterials.mortarMaterial);

            if (!exteriorMortarMaterial)
                if (appearanceData.exteriorMortarMaterial) foreach (MeshGenerator curTile in tile.exteriorMortars) ApplyMaterial(curTile, appearanceData.exteriorMortarMaterial);

            this.appearanceData = appearanceData;
        }

        public void ApplyMaterials()
        {
            Tile tile = GetComponent<Tile>();

            // Every slot is applied as stored, so a slot with no material assigns none to its
            // meshes.
            ApplyMaterial(tile.innerTile, materials.innerMaterial);
            foreach (MeshGenerator curTile in tile.interiorMortars) ApplyMaterial(curTile, materials.mortarMaterial);
            foreach (MeshGenerator curTile in tile.exteriorMortars) ApplyMaterial(curTile, exteriorMortarMaterial);
        }

        private void ApplyMaterial(MeshGenerator tile, Material material)
        {
            tile.material = material;
            // The mesh is regenerated right after the assignment so that it picks up the new
            // material.
            tile.Generate();
        }
    }
}
