/*
 * Charm asset with a name, description, icon and battle prefab.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Snail Charm")]
    public class SnailCharmData : AddressableScriptableObject
    {
        public string displayName;
        [TextArea]
        public string description;
        public AssetReferenceSprite icon;

        [Header("Battle")]
        public AssetReferenceGameObject battlePrefab;

        public TooltipDetail GetTooltipDetail()
        {
            // Builds a new tooltip on each call from the name and description; its sections list
            // stays empty.
            return new TooltipDetail
            {
                title = displayName,
                description = description,
            };
        }
    }
}
