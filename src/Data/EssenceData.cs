/*
 * Defines an essence as an addressable asset with display texts, an icon, an upgrade flag, a craft
 * cost and sound for tracking, and a battle prefab. BiomeTrackingData lists which essences a biome
 * can craft.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Essence", order = -20)]
    public class EssenceData : AddressableScriptableObject
    {
        public string displayName;
        [TextArea] public string description;
        [TextArea] public string flavorText;
        public AssetReferenceSprite icon;
        public bool isUpgrade;
        
        [Header("Tracking")]
        public int craftCost;
        [FMODUnity.EventRef] public string craftSound;
        
        [Header("Battle")]
        public AssetReferenceGameObject battlePrefab;
    }
}
