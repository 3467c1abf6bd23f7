using BeastBreaker.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data
{
    /// <summary>
    /// A script for storing data about expeditions available in the expedition list.
    /// </summary>
    public class ExpeditionData
    {
        public QuestData quest;
        public string locationName;
        //We don't have a single source of truth for which beast+class we'll fight, so we need to be able to support either for now:
        private BeastData _beast;

        /// <summary>
        /// When a quest is set, the beast is rebuilt whenever the cached one's identity or level
        /// differs from the quest's, so a value assigned through the setter is replaced on the next
        /// read.
        /// </summary>
        public BeastData beast
        {
            get
            {
                if (quest != null)
                {
                    // If the cache is null, both null-conditional reads give null and never equal
                    // the quest's values, so the first read with a quest always builds a
                    // BeastData.
                    if (_beast?.identity != quest.beastIdentity
                        || _beast?.level != quest.beastLevel)
                        _beast = new BeastData(
                            quest.beastIdentity,
                            quest.beastLevel
                            );
                }
                return _beast;
            }
            set => _beast = value;
        }
        private BiomeData _biome;

        public BiomeData biome
        {
            // A quest always takes priority; the stored biome is only used for expeditions without
            // one.
            get => quest == null ? _biome : quest.biome;
            set => _biome = value;
        }
        private string _displayName;
        /// <summary>
        /// UI Element noting what expedition this is. Most currently
        /// used in battle. May vary from the contents of the expedition itself.
        /// </summary>
        public string displayName
        {
            // The quest's name wins over any assigned display name whenever a quest is present.
            get => quest == null ? this._displayName : quest.displayName;
            set => this._displayName = value;
        }
        private string _description;
        /// <summary>
        /// Quest description that may vary based on the UI state, eg if the character is in region
        /// and has the right count of clues.
        /// </summary>
        public string description
        {
            get => quest == null ? _description : quest.description;
            set => _description = value;
        }


        /// <summary>
        /// -1 is the initial value before a pin is assigned.
        /// </summary>
        public int pinIndex = -1;

        /// <summary>
        /// Number of clues the player has found so far.
        /// </summary>
        public int cluesFound;

        /// <summary>
        /// Icon for the clue that the player needs to find next to depart on this quest
        /// </summary>
        public AssetReferenceSprite nextClueIcon
        {
            get
            {
                // This returns null with no quest, no clues or an empty icon array, so callers
                // must handle a missing sprite.
                if (!hasQuest || !quest.hasClues || quest.clues.icons.Length == 0)
                    return null;
                // The index is clamped to the last icon, so once all clues are found the final
                // icon keeps showing; for example 3 icons and 5 clues found gives index 2.
                return quest.clues.icons[Mathf.Min(cluesFound, quest.clues.icons.Length - 1)];
            }
        }

        /// <summary>
        /// The biome that the player should search in to find clues for this quest, if it overrides the expedition's region
        /// </summary>
        public BiomeData clueBiome
        {
            get
            {
                // Without clues or without an override, clues are searched in the expedition's own
                // biome.
                if (!this.UsesClues() || quest.clues.biomeOverride == null)
                    return this.biome;

                return quest.clues.biomeOverride;
            }
        }

       

        /// <summary>
        /// The biome to display when a player is getting clues for this model
        /// </summary>
        public BiomeData displayBiome
        {
            get
            {
                // The clue biome is shown only while clues are still missing; after that the real
                // quest biome is shown.
                return this.UsesClues() && !this.HasFoundEnoughClues() ? this.clueBiome : this.biome;
            }
        }



        public bool hasQuest => quest != null;

        /// <summary>
        /// The battle music that should play on this quest.
        /// </summary>
        public MusicTrack musicTrack
        {
            get
            {
                // This needs a biome when there is no quest or no override, otherwise
                // biome.musicTrack throws.
                return hasQuest && quest.enableBattleMusicOverride ? quest.battleMusicOverride : biome.musicTrack;
            }
        }
        /// <summary>
        /// Whether this quest uses clues.
        /// </summary>
        public bool UsesClues()
        {
            // This dereferences quest.clues without a null check, unlike QuestData.hasClues.
            return this.hasQuest && this.quest.clues.count > 0;
        }

        /// <summary>
        /// Should this expedition be visible in the list?
        /// We want to evaluate this at the quest level; for now that means
        /// it should always be true.
        /// </summary>
        public bool CanBeSeenInExpeditionList()
        {
            return true;
        }



        public bool HasEnoughRenown(AvatarData avatar)
        {
            // Expeditions without a quest have no renown gate.
            return !hasQuest || avatar.renownLevel >= quest.renownRequired;
        }

        public bool HasFoundEnoughClues()
        {
            // Expeditions without a quest never wait on clues.
            return !hasQuest || cluesFound >= quest.clues.count;
        }

        public bool CanDepartOnExpedition(AvatarData avatar)
        {

            return HasEnoughRenown(avatar) && HasFoundEnoughClues();
        }

        /// <summary>
        /// Importance ranks first; ties fall back to the displayed biome's enum value in descending
        /// order.
        /// </summary>
        public static int SortByBiome(ExpeditionData e1, ExpeditionData e2)
        {

            int importance = SortByImportance(e1, e2);
            if (importance != 0)
                return importance;

            int biome1 = (int)e1.displayBiome.biome;
            int biome2 = (int)e2.displayBiome.biome;

            // The operands are swapped, so higher biome values sort first.
            return biome2.CompareTo(biome1);
        }

        public static int SortByImportance(ExpeditionData e1, ExpeditionData e2)
        {
            //Always put a quest before a non-quest
            if (e1.hasQuest && !e2.hasQuest) return -1;
            // Comparer contract: the result mirrors the previous line so the order stays
            // symmetric.
            if (e2.hasQuest && !e1.hasQuest) return 1;

            //Neither hasQuest, sort them as equals
            if (!e1.hasQuest && !e2.hasQuest) return 0;

            //Quests starting with Q1 or wherever are more important than user-assigned quests
            if (e1.quest.name.StartsWith("Q") && !e2.quest.name.StartsWith("Q")) return -1;
            // Names starting with "Q" come before other quest names; this is a case-sensitive
            // prefix test.
            if (e2.quest.name.StartsWith("Q") && !e1.quest.name.StartsWith("Q")) return 1;

            //order doesn't matter much here honestly, just that it's a consistent order
            return e2.quest.name.CompareTo(e1.quest.name);
        }

        public override string ToString()
        {
            // This throws if biome is null.
            return "Expedition[ " + displayName + " / " + biome.name + " ]";
        }
    }
}
