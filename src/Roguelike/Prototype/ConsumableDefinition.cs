/*
 * Asset data for a consumable: display name, pickup text, icon and an ability that Consumable
 * copies at run time, plus a shop cost (default 4) and a use count (default 1) that Consumable's
 * uses resource starts from.
 */
using Galnefen.AssetManagement;
using Galnefen.State;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Roguelike.Prototype
{
    [CreateAssetMenu(fileName = "NewConsumable", menuName = "Beast Breaker/Roguelike/Prototype/Consumable")]
    public class ConsumableDefinition : AddressableScriptableObject
    {
        public string displayName;
        public string pickupText;
        public AssetReferenceSprite icon;
        public ConsumableAbility ability;

        [Header("Details")]
        public int shopCost = 4;
        public int uses = 1;
    }
}
