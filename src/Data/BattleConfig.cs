/*
 * Unity asset, creatable from the Assets menu, that bundles the quest, tier, beast, items,
 * companions and equipment overrides chosen for one fight. It holds only fields and has no
 * behaviour of its own.
 */
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Logs;
using BeastBreaker.Roguelike.Prototype;
using UnityEngine;

namespace BeastBreaker.Data
{
    /// <summary>
    /// Contains all reusable info needed to start a fight.
    /// </summary>
    [CreateAssetMenu(menuName = "Beast Breaker/Battle Config")]
    public class BattleConfig : ScriptableObject
    {
        public QuestData quest;

        public TierData tierData;

        [Header("Beast")]
        public BeastClass beastClass;
        public BeastIdentity beast;
        public bool correctLevelForBiome;
        [HideIfBool("correctLevelForBiome")]
        public int level = 10;

        public BeastConditionType strongVsCondition;
        public BeastConditionType weakVsCondition;

        [Header("Items")]
        public EssenceData essence;
        /// <summary>
        /// NonSerialized keeps consumables out of the saved asset, so this array is not loaded with
        /// the asset and must be filled in code before it is read.
        /// </summary>
        [System.NonSerialized]
        public Consumable[] consumables;
        public CompanionData[] companions;
        public bool companionsAreUpgraded = false;

        [Header("Equipment")]
        public WeaponPartDefinition[] testSetupWeaponPartOverrides;
        public RelicDefinition[] testSetupRelicOverrides;
        public EnhancementDefinition[] testSetupEnhancementOverrides;
        public ConsumableDefinition[] testSetupConsumableOverrides;

        public WeaponType weaponType;
        public bool weaponIsUpgraded;
    }
}
