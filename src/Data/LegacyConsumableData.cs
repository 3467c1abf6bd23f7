/*
 * Consumable item asset with display, crafting and battle fields, plus the variable and counter
 * lists it inherits from the ability variable container.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using FMODUnity;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Consumable")]
    public class LegacyConsumableData : LegacyAbilityVariableData
    {

        [Header("Consumable")]
        public string displayName;

        [Header("Tracking")]
        public int craftCost = 2;

        public AssetReferenceSprite icon;
        public string shortName;
        [TextArea] public string effectDescription;
        [TextArea] public string flavorText;
        [EventRef] public string craftSound;
        public bool hideUntilUnlockConditions;
        [Header("Battle")]
        public int uses = 1;
        public AssetReferenceGameObject battlePrefab;
    }
}
