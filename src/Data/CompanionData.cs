/*
 * Defines a companion as an addressable asset: display names and pronouns, list and height
 * ordering, a text sound, expression names for home-base moments, tracking and battle prefabs with
 * ability texts, and dialogue for splash screens and battle results. Many battle fields come in
 * pairs of a base and an upgraded variant. AvatarData decides visibility and usability from its
 * own lists and override dictionaries, apart from the disabled flag kept here.
 */
using BeastBreaker.AssetManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Companion")]
    public class CompanionData : AddressableScriptableObject
    {
        public CompanionId id;
        public string displayName;
        public string displayPronouns;
        public string displaySupplies;
        public string displayLongName;
        public AssetReferenceSprite icon;
        public int listOrder;
        public int heightOrder;

        public AssetReferenceGameObject spritesPrefab;
        
        [FMODUnity.EventRef]
        public string textTone;
        
        //home base
        [Header("Home Base")]
        [CharacterExpression] public string unequippedExpression = "Default";
        [CharacterExpression] public string departExpression = "Default";
        [CharacterExpression] public string unlockExpression = "Default";
        [CharacterExpression] public string upgradeExpression = "Default";
        [CharacterExpression] public string trackingExpression = "Default";
        [CharacterExpression] public string postSplashExpression = "Default";
        /// <summary>
        /// Unlike the other expressions this one has no default, so it is null on new assets unless
        /// set.
        /// </summary>
        [CharacterExpression] public string equippedExpression;
        
        //tracking
        [Header("Tracking")]
        public AssetReferenceGameObject trackingPrefab;
        public AssetReferenceGameObject trackingChibiPrefab;
        public string trackingAbilityName;
        public string trackingAbilityTarget;
        /// <summary>
        /// Keeps text saved under the old abilityDescription name.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("abilityDescription")]
        [TextArea] public string trackingAbilityDescription;
        public bool hideTrackingChibiName;
        
        //battle
        [Header("Battle")]
        public AssetReferenceGameObject battlePrefab;
        public AssetReferenceGameObject upgradedBattlePrefab;
        public string battleAbilityName;
        [TextArea] public string battleAbilityDescription;
        [TextArea] public string battleAbilityUpgradedDescription;
        public AssetReferenceSprite splashImage;
        public AssetReferenceDialogueData[] splashDialogue;
        public AssetReferenceDialogueData[] splashDialogueUpgraded;
        public AssetReferenceDialogueData[] splashOutroDialogue;
        public AssetReferenceDialogueData[] splashOutroDialogueUpgraded;
        public AssetReferenceDialogueData[] battleWinLines;
        public AssetReferenceDialogueData[] battleLoseLines;
        
        [Header("Extra")]
        public bool disabled;
        
        /// <summary>
        /// Prefers displayLongName and falls back to displayName when the long name is null or
        /// empty.
        /// </summary>
        public string fullName
        {
          get
          {
              if (!string.IsNullOrEmpty(displayLongName)) return displayLongName;
              return displayName;
          }
        }
    }
}
