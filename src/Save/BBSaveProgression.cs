/*
 * Plain serializable records for the save's long-term progress: unlocks, companions, home room
 * levels, inventory, crafting materials, a history list, a localization reference and biome
 * status. They hold data only, with no logic. Most lists start empty, so new saves can be appended
 * to without setup.
 */
using System;
using System.Collections.Generic;

namespace BeastBreaker.Save
{
    [Serializable]
    public class BBSaveProgression
    {
        public int companionSlots;
        public List<string> unlockedCompanions = new List<string>();
        public List<string> upgradedCompanions = new List<string>();
        public List<BBSaveBiomeStatus> unlockedBiomes = new List<BBSaveBiomeStatus>();
        /// <summary>
        /// Weapon types are kept as enum values rather than id strings.
        /// </summary>
        public List<BeastBreaker.Data.WeaponType> unlockedWeaponTypes = new List<BeastBreaker.Data.WeaponType>();
        public List<string> unlockOverlaysDisplayed;
        public List<string> completedQuests = new List<string>();

        public bool unlockedRecycling;
        public bool unlockedUpgrading;
        public bool unlockedConditions;
        public bool unlockedArcane;

        /// <summary>
        /// Per-companion flags are kept as lists of name and flag pairs, a form Unity's serializer
        /// can store where a dictionary would not.
        /// </summary>
        public List<BBSaveCompanionVisibility> companionVisibility = new List<BBSaveCompanionVisibility>();
        public List<BBSaveCompanionUsability> companionUsability = new List<BBSaveCompanionUsability>();

        public int homeHearthLevel;
        public int homeCellarLevel;
        public int homeKitchenLevel;
        public int homeWorkshopLevel;

        public int maxSparksForCrafting;
    }

    [Serializable]
    public class BBSaveInventory
    {
        public List<string> weapons = new List<string>();
        public List<string> armor = new List<string>();
        public List<string> snails = new List<string>();
    }

    [Serializable]
    public class BBSaveMaterials
    {
        public int dust;
        /// <summary>
        /// One entry per spark type, each with its own sparks and motes counts.
        /// </summary>
        public List<BBSaveSparks> sparks = new List<BBSaveSparks>();
        public List<string> discoveredSparks = new List<string>();
    }

    [Serializable]
    public class BBSaveSparks
    {
        public string type;
        public int sparks;
        public int motes;
    }

    [Serializable]
    public class BBSaveHistory
    {
        public List<string> fixes = new List<string>();
    }

    [Serializable]
    public class BBSaveLocalizedString
    {
        public string tableId;
        public string tableName;
        public string entryName;
        /// <summary>
        /// Starts at -1 when no entry id is assigned; the table and entry can also be named by the
        /// strings above.
        /// </summary>
        public long entryId = -1;
    }

    [Serializable]
    public class BBSaveBiomeStatus
    {
        public string biome;
        public bool hasBeatenBoss;
    }

    [Serializable]
    public class BBSaveCompanionVisibility
    {
        public string companion;
        public bool isVisible;
    }

    [Serializable]
    public class BBSaveCompanionUsability
    {
        public string companion;
        public bool isUsable;
    }
}
