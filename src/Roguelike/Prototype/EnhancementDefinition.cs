/*
 * Asset that describes an enhancement: display data, an optional behavior prefab that Enhancement
 * instantiates, and tooltip additions.
 */
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Galnefen.AssetManagement;
using BeastBreaker.Player.Abilities;

namespace BeastBreaker.Roguelike.Prototype
{
    [CreateAssetMenu(fileName = "NewEnhancement", menuName = "Beast Breaker/Roguelike/Prototype/Enhancement")]
    public class EnhancementDefinition : AddressableScriptableObject
    {
        public string displayName;
        public AssetReferenceSprite icon;
        [TextArea] public string description;
        public EnhancementBehavior behaviorPrefab;
        /// <summary>
        /// WeaponPart.GetTooltipMods groups these texts by trigger. Starts as an empty array, so
        /// that code always has something to enumerate.
        /// </summary>
        public AbilityTooltip[] tooltipMods = new AbilityTooltip[0];
    }

}
