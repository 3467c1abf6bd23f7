using System;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Per-region expedition state. beastBuffs and essence are not set by the constructor and stay
    /// null until assigned.
    /// </summary>
    public class RegionStats
    {
        public enum BeastBuffType
        {
            None,

            Strength,
            Defense,
            Aggro,
            Speed,
            Level
        }
        public enum AttackType
        {
            Neutral,
            Stealth,
            Surprised
        }

        public Action onUpdateItems;
        public Action<BeastBuff> onUpdateBuff;

        /// <summary>
        /// The crafting material that can be used to make consumables and stuff. We also pay the beasts with these
        /// </summary>
        public Resources.Resource materials
        {
            get; set;
        }
        /// <summary>
        /// The scouting currency, used for discovering hidden parts of the map
        /// </summary>
        public Resources.Resource recon
        {
            get; set;
        }
        /// <summary>
        /// The reward currency, used at the end to open a bonus chest
        /// </summary>
        public Resources.Resource crystals
        {
            get; set;
        }
        /// <summary>
        /// The timer. If we run out of turns, the Tribe gets sad :(
        /// </summary>
        public Resources.Resource turns
        {
            get; set;
        }
        /// <summary>
        /// Am I Sneak attack happening? This sounds dirty...
        /// </summary>
        public AttackType attackType
        {
            get; set;
        }
        /// <summary>
        /// The esssence to use for ability
        /// </summary>
        public Data.EssenceData essence
        {
            get;
            set;
        }
        /// <summary>
        /// The three slots for consuming items during the expedition. They are singular use. Select none for no item use. 
        /// </summary>
        public Data.LegacyConsumableData[] consumables
        {
            get;
            set;
        }
        /// <summary>
        /// Player Stat Boosters. Things you pick up on the map affect the stats of your team going into battle.
        /// </summary>
        public BeastBuff[] beastBuffs
        {
            get; set;
        }
        public bool hasDiviningRod { get; set; }
        public RegionStats()
        {
            // Every resource starts at zero. The meaning of -1 and false is defined by
            // Resources.Resource, so check there before changing them.
            materials = new Resources.Resource(0, -1, false);
            recon = new Resources.Resource(0, -1, false);
            crystals = new Resources.Resource(0, -1, false);
            turns = new Resources.Resource(0, -1, false);
            // Three fixed slots; entries stay null until an item is picked, and a null slot means
            // no item is used in that slot.
            consumables = new Data.LegacyConsumableData[3];
        }

  
        /// <summary>
        /// Sets of stats that can be garnered from Region Map
        /// </summary>
        public class BeastBuff
        {
            public BeastBuffType type;
            public bool wasActivated;
            public bool wasDiscovered;
            public bool wasDestroyed;

            /// <summary>
            /// A buff counts as unknown only while it has been neither discovered nor activated.
            /// Destroying it does not change this.
            /// </summary>
            public bool isUnknown { get { return !wasDiscovered && !wasActivated; } }
        }
    }
}
