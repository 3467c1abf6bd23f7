/*
 * Defines the materials used to draw a beast's tiles for one element in one biome. Scale, core,
 * barrier and breakable tiles each get their own inner and mortar materials, plus separate
 * exterior and barrier mortar materials and two colours. BiomeData holds one of these assets per
 * element type.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Galnefen.AssetManagement;
using XNode;

namespace BeastBreaker.Data
{
    [System.Serializable]
    public class BeastTileMaterials
    {
        public Material innerMaterial;
        public Material mortarMaterial;
    }

    [CreateAssetMenu(fileName = "NewBeastIdentity", menuName = "Beast Breaker/Beast Appearance", order = -20)]
    public class BeastAppearanceData : AddressableScriptableObject
    {
        public Material exteriorMortarMaterial;
        public Material barrierMortarMaterial;

        public BeastTileMaterials scaleMaterials;
        public BeastTileMaterials coreMaterials;
        public BeastTileMaterials barrierMaterials;
        public BeastTileMaterials breakableMaterials;
        public Color barrierTint = Color.white;
        public Color scaleHealthColor = Color.black;
    }
}
