/*
 * Defines one beast as an addressable asset with a display name, battle prefab, tracking sprite,
 * element, species, stat table and a few flags.
 */
using Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(fileName = "NewBeastIdentity", menuName = "Beast Breaker/Beast Identity", order = -20)]
    public class BeastIdentity : AddressableScriptableObject
    {
        /// <summary>
        /// Random expeditions use this text followed by " Attack" as their display name.
        /// </summary>
        public string displayName;
        public AssetReferenceGameObject battlePrefab;
        public AssetReferenceSprite trackingSprite;
        public BeastElement element;
        public BeastSpecies species;
        public bool dropsMotes;
        
        [Header("Stats")]
        public DataTableRef statTable;
        
        [Header("Bonus")]
        public bool ignoreBiomeHealthModifier;
        public bool milkDeathSequence;
        public int par = 20;
    }
}
