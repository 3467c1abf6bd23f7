/*
 * Asset that describes a relic: display data, rarity, shop price, and the Passive prefab each
 * Relic instantiates.
 */
using BeastBreaker.Roguelike.Prototype.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;
using Galnefen.AssetManagement;

namespace BeastBreaker.Roguelike.Prototype
{
    [CreateAssetMenu(fileName = "NewRelic", menuName = "Beast Breaker/Roguelike/Prototype/Relic")]
    public class RelicDefinition : AddressableScriptableObject
    {
        public string displayName;
        public AssetReferenceSprite icon;
        [TextArea] public string description;
        public RelicRarity rarity;
        /// <summary>
        /// FormerlySerializedAs makes values stored under the field name enchantmentPrefab load
        /// into passivePrefab.
        /// </summary>
        [FormerlySerializedAs("enchantmentPrefab")]
        public Passive passivePrefab;
        public bool displayValue;
        /// <summary>
        /// Defaults to 5, compared with 4 for weapon part definitions.
        /// </summary>
        public int shopCost = 5;
    }
}
