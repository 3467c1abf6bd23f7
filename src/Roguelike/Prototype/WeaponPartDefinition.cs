/*
 * Asset types that describe weapon parts. The non-generic base holds the display, economy and
 * durability data that WeaponPart reads through its definition, plus the abstract weapon type. The
 * generic layer adds the three ability prefabs that WeaponPart<TDefinition, TAbility, TSlot>
 * instantiates.
 */
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace BeastBreaker.Roguelike.Prototype
{
    public abstract class WeaponPartDefinition : AddressableScriptableObject
    {
        public string                   displayName;
        public AssetReferenceSprite     icon;
        public Color                    color = Color.white;
        
        public WeaponRarity rarity = WeaponRarity.Common;
        public int shopCost = 4;
        public bool isIndestructible = false;
        [HideIfBool(nameof(isIndestructible))]
        public int durability = 3;

        public WeaponPartAppearanceData appearance;

        public abstract WeaponType weaponType { get; }
    }

    public abstract class WeaponPartDefinition<TAbility> : WeaponPartDefinition
        where TAbility : WeaponPartAbility
    {
        /// <summary>
        /// Only abilityPrefab is required. An empty upgraded or broken prefab makes the part fall
        /// back to its base ability.
        /// </summary>
        [Header("Ability")]
        public TAbility  abilityPrefab;
        public TAbility  upgradedAbilityPrefab;
        public TAbility  brokenAbilityPrefab;
    }
}
