/*
 * Quest asset describing requirements, clues, location, tracking and battle content, rewards, and
 * a forced loadout. It only holds data. Its two computed members derive from fields: hasClues
 * needs a ClueData with a positive count, and forceOnlyUpgradedCompanions follows isFinalBoss.
 */
using System.Collections.Generic;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data
{
    /// <summary>
    /// ExpeditionData.SortByImportance uses the asset name, not displayName: names starting with
    /// "Q" sort ahead of others, and the rest fall back to a string comparison of names.
    /// </summary>
    [CreateAssetMenu(menuName = "Beast Breaker/Quest")]
    public class QuestData : AddressableScriptableObject
    {
        /// <summary>
        /// When an expedition has a quest, ExpeditionData shows this name and the description below
        /// instead of its own.
        /// </summary>
        public string displayName;
        public string locationName;
        public QuestTypeData type;
        public bool skipTracking = false;
        public bool markCompleteOnLose = false;
        public bool skipScoringScreen = false;
        [TextArea]
        public string description;

        [Header("Requirements")]
        public int renownRequired;
        public string condition;
        public QuestData requiredQuest;
        public QuestData[] moreRequiredQuests;
        /// <summary>
        /// ExpeditionData reads the count, icons and biomeOverride to decide departure, the next
        /// clue icon and where to search.
        /// </summary>
        public ClueData clues;
        [System.Serializable]
        public class EarlyVisibility
        {
            public int renownRequired;
            [TextArea] public string description;
        }
        public EarlyVisibility earlyVisibility;

        [Header("Location")]
        public BiomeData biome;
        public bool enableBattleMusicOverride;
        /// <summary>
        /// Used in place of the biome's music only when enableBattleMusicOverride is true.
        /// </summary>
        public MusicTrack battleMusicOverride;

        [Header("Tracking")]
        public CompanionData rescueCharacter;
        public AssetReferenceDialogueData rescueDialogue;
        public AssetReferenceGameObject trackingTutorial;

        [Header("Battle")]
        public BeastIdentity beastIdentity;
        public int beastLevel = 0;
        public AssetReferenceGameObject battleTutorial;
        public AssetReferenceDialogueData battleWinLine;
        public AssetReferenceDialogueData battleLoseLine;

        [Header("Rewards")]
        public bool onlyRewardInNewGamePlus;
        public BiomeData unlockBiome;
        public bool keepCurrentBiomesOnUnlock = false;
        public CompanionData unlockCompanion;
        public bool increaseSparkLimit = false;
        public bool increaseCompanionSlots = false;
        public bool unlockUpgrading = false;
        public bool unlockRecycling = false;
        public bool unlockConditions = false;
        public bool unlockArcane = false;
        public LegacyEquipment[] unlockEquipment = new LegacyEquipment[0];
        public WeaponType unlockWeaponType = WeaponType.None;
        [System.Serializable]
        public class HomeBaseRoomLevel
        {
            public HomeBaseRoom room;
            public int level;
        }
        public HomeBaseRoomLevel homeBaseRoomLevel;
        [System.Serializable]
        public class CompanionVisibility
        {
            public CompanionData companionData;
            public bool isVisible;
        }
        [System.Serializable]
        public class CompanionUsability
        {
            public CompanionData companionData;
            public bool isUsable;
        }
        public CompanionVisibility companionVisibility;
        public CompanionUsability companionUsability;
        public QuestData chainedQuest;
        public List<CompanionData> upgradeCompanions;
        public string triggerScriptEvent;

        public LegacyArmorSetData forceArmor;
        [Header("Forced Setup")]
        public LegacyWeapon[] forceWeapons = new LegacyWeapon[0];
        public CompanionData[] forceCompanions = new CompanionData[0];
        public bool forceAnyCompanion = false;
        public bool enableForceWeaponType = false;
        public WeaponType forceWeaponType;
        public bool isFinalBoss = false;
        /// <summary>
        /// Only a final boss forces upgraded companions; no separate field sets this.
        /// </summary>
        public bool forceOnlyUpgradedCompanions => isFinalBoss;

        /// <summary>
        /// A null clues object and a count of zero or less both mean the quest has no clues.
        /// </summary>
        public bool hasClues => clues != null && clues.count > 0;

        [System.Serializable]
        public class ClueData
        {
            /// <summary>
            /// ExpeditionData allows departure once cluesFound reaches this count.
            /// </summary>
            public int count;
            /// <summary>
            /// Indexed by the number of clues found and clamped to the last entry, so a short array
            /// repeats its final icon.
            /// </summary>
            public AssetReferenceSprite[] icons;
            public string name;
            public string descriptionLocked;
            public BiomeData biomeOverride;
            [FormerlySerializedAs("description")] public string firstTimeDescription;
            [FormerlySerializedAs("description")] public string middleTimeDescription;
            [FormerlySerializedAs("description")] public string lastTimeDescription;
        }
    }
}
