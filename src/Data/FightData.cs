using System.Collections.Generic;
using BeastBreaker.Beasts;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Scripts.Managers;
using UnityEngine;

namespace BeastBreaker.Data
{
    /// <summary>
    /// A single copy of all data necessary for a battle.
    /// This used to be distributed among multiple classes: BeastData, CompanionData, and PlayerData;
    /// one place makes it much easier to test and maintain.
    /// </summary>
    public class FightData
    {
        //information that can technically vary per battle
        /// <summary>
        /// The tier
        /// </summary>
        public TierData tierData;
        /// <summary>
        /// All per-battle state in one object, filled in before the fight starts.
        /// </summary>
        public BeastClass beastClass;
        public BeastIdentity beastIdentity;
        public Data.EssenceData essenceData;
        public BeastStats beastStats;
        /// <summary>
        /// True if this fight was started by clicking the Start button, false if it was started
        /// automatically due to a prompt or a mistake. Purely for tracking purposes.
        /// </summary>
        public bool didPlayerStartFight = false;

        //equipment
        //the items below are what's needed for starting the fight.
        public IList<WeaponPart> weaponParts;
        public IList<Relic> relics;
        public IList<Consumable> consumables;

        /// <summary>
        /// Extra stat amounts for the fight.
        /// </summary>
        public StatData[] stats;
    }
}
