/*
 * Defines the serializable save data as one tree rooted at BBSave, split into sections for game
 * state, avatar, world, progression, dialogue, inventory, materials and history. Field
 * initializers create most sections and lists, so a newly constructed save has them ready to fill
 * without null checks. battleState and selectedExpedition are the exceptions and start null until
 * assigned. Integer fields that default to -1 use that value to mean "not set yet", which keeps it
 * distinct from 0.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Data;
using Unity.Properties;
using Galnefen.SaveSystem;

namespace BeastBreaker.Save {
    
    [Serializable, GeneratePropertyBag]
    public class BBSave : VoSave {
        public BBSaveGameState state = new BBSaveGameState();
        public BBSaveAvatar avatar = new BBSaveAvatar();
        public BBSaveWorld world = new BBSaveWorld();
        public BBSaveProgression progression = new BBSaveProgression();
        public BBSaveDialogue dialogue = new BBSaveDialogue();
        public BBSaveInventory inventory = new BBSaveInventory();
        public BBSaveMaterials materials = new BBSaveMaterials();
        public BBSaveHistory history = new BBSaveHistory();
    }
    
    [Serializable]
    public class BBSaveGameState {
        public SceneID scene;
        /// <summary>
        /// Null in a newly constructed save, unlike its sibling sections.
        /// </summary>
        public BBSaveBattleState battleState;
    }

    [Serializable]
    public class BBSaveBattleState {
        public bool didPlayerStartFight;
        public BBSaveBeast beast = new BBSaveBeast();
        public List<string> consumables = new List<string>();
        public List<BBSaveScoringStat> stats = new List<BBSaveScoringStat>();
        public string essence;
        public bool didFindClue;
        /// <summary>
        /// Stays -1 until a clue index is recorded.
        /// </summary>
        public int clueIndex = -1;
        public string clueQuest;
    }

    [Serializable]
    public class BBSaveScoringStat {
        /// <summary>
        /// Each entry stores one stat as an id paired with its count.
        /// </summary>
        public int id;
        public int amount;
    }

    [Serializable]
    public class BBSaveAvatar {
        public int renownLevel;
        public int renownExp;
        public List<string> selectedCompanions = new List<string>();
        public bool isNewGamePlus;
        public bool hasCompletedRandomExpedition;
        public WeaponType selectedWeaponType;
        public List<BBSaveEquippedWeapon> equippedWeapons = new List<BBSaveEquippedWeapon>();
        public string equippedArmor;
        public List<string> equippedSnails = new List<string>();
        public List<string> upgradedEquipment = new List<string>();
        public List<string> rewardedEquipment = new List<string>();
        public List<string> completedWeapons = new List<string>();
    }

    [Serializable]
    public class BBSaveEquippedWeapon {
        public string weapon;
        /// <summary>
        /// Position the weapon is equipped at, stored beside its name.
        /// </summary>
        public int index;
    }

    [Serializable]
    public class BBSaveWorld {
        public BBSaveExpedition selectedExpedition;
        public List<BBSaveExpedition> expeditions = new List<BBSaveExpedition>();
    }

    [Serializable]
    public class BBSaveExpedition {
        public string quest;
        public string biome;
        public int cluesFound;

        public string locationName;
        public string description;
        public string displayName;
        public BBSaveBeast beast = new BBSaveBeast();
        /// <summary>
        /// Stays -1 until the expedition is given a pin index.
        /// </summary>
        public int pinIndex = -1;
    }

    [Serializable]
    public class BBSaveBeast {
        public string species;
        /// <summary>
        /// -1 marks the level and the stats below as not yet assigned.
        /// </summary>
        public int level = -1;
        public BeastModifier.Type strengthModifier;
        public int strength = -1;
        public BeastModifier.Type weaknessModifier;
        public int defense = -1;
        public int aggro = -1;
        public BeastConditionType strengthCondition = BeastConditionType.None;
        public BeastConditionType weaknessCondition = BeastConditionType.None;
    }
    
}
