/*
 * Ability asset that adds display, prefab and cost fields to the variable container it inherits.
 * Each cost has a base and an upgraded version, and a bool picks between them. Nested tooltip
 * entries choose their text per trigger in the same way.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Ability")]
    public class LegacyAbilityData : LegacyAbilityVariableData
    {
        [Header("Ability")]
        [SerializeField] string displayName;
        public AbilityMovementType movementType;

        [Header("Battle")]
        public AssetReferenceSprite icon;
        public AssetReferenceGameObject battlePrefab;
        public AssetReferenceGameObject upgradedBattlePrefab;

        [Header("Charge")]
        public int baseChargeCost = 0;
        public int upgradedChargeCost = 0;

        [Header("Ammo")]
        public int baseAmmoCost = 0;
        public int upgradedAmmoCost = 0;

        [Header("Knives")]
        public int baseKnifeCount = 0;
        public int upgradedKnifeCount = 0;


        /// <summary>
        /// An upgraded ability appends " +" to its name, e.g. "Slash" becomes "Slash +".
        /// </summary>
        public string GetDisplayName(bool isUpgraded) => isUpgraded ? $"{displayName} +" : displayName;
        public int GetChargeCost(bool isUpgraded) => isUpgraded ? upgradedChargeCost : baseChargeCost;
        public int GetAmmoCost(bool isUpgraded) => isUpgraded ? upgradedAmmoCost : baseAmmoCost;
        public int GetKnifeCount(bool isUpgraded) => isUpgraded ? upgradedKnifeCount : baseKnifeCount;
        public Color bgColor = Color.blue;

        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        public TooltipData[] tooltipData = new TooltipData[0];

        [System.Serializable]
        public class TooltipData
        {
            public AbilityTrigger trigger;
            [TextArea]
            [SerializeField] private string text;
            [TextArea]
            [SerializeField] private string upgradedText;

            public string GetText(bool isUpgraded)
            {
                // When upgraded, an upgradedText that is null, empty or only whitespace falls back
                // to the base text.
                return isUpgraded && !string.IsNullOrEmpty(upgradedText) && !string.IsNullOrWhiteSpace(upgradedText)
                    ? upgradedText
                    : text;
            }
        }
    }
}
