/*
 * Holds the player's saved progression and answers questions about it: which biomes are unlocked,
 * which companions are visible and usable, which companions join the final boss, and which
 * expeditions are on the map. Companion state is layered, so an override dictionary entry takes
 * precedence over membership in unlockedCompanions, and hiding a companion or making it unusable
 * also drops it from selectedCompanions. GenerateAvailableExpeditions rebuilds the random part of
 * availableExpeditions by awaiting GenerateExpedition for one biome after another, so each new
 * expedition is in the list before the next one picks its map pin.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Galnefen;
using Galnefen.Localization;
using Random = UnityEngine.Random;

namespace BeastBreaker.Data
{
    public class AvatarData
    {
        public int renownLevel;
        public int renownExp;
        public bool isNewGamePlus;
        public bool hasCompletedRandomExpedition;
        public int dust;
        public bool unlockedUpgrading;
        public bool unlockedRecycling;
        public bool unlockedConditions;
        public bool unlockedArcane;
        /// <summary>
        /// True when any beast entry in a current or past biome has an arcane identity set; both
        /// lists are scanned again on every read.
        /// </summary>
        public bool areArcaneBeastsAvailable => 
            currentBiomes.SelectMany(x => x.beasts).Any(x => x.arcaneIdentity != null) || 
            pastBiomes.SelectMany(x => x.beasts).Any(x => x.arcaneIdentity != null);
        /// <summary>
        /// A biome in this list or in pastBiomes counts as unlocked. Current biomes get a normal
        /// and a challenging random expedition, while past biomes get a single one at their maximum
        /// level.
        /// </summary>
        public List<BiomeData> currentBiomes = new List<BiomeData>();
        public List<BiomeData> pastBiomes = new List<BiomeData>();
        public List<ExpeditionData> availableExpeditions = new List<ExpeditionData>();
        public int companionSlots = 1;
        public List<CompanionData> selectedCompanions = new List<CompanionData>();
        public List<CompanionData> unlockedCompanions = new List<CompanionData>();
        public List<CompanionData> upgradedCompanions = new List<CompanionData>();
        /// <summary>
        /// Entries here win over the default rule in GetCompanionVisibility, so a companion can be
        /// shown before it is unlocked or hidden after it is unlocked.
        /// </summary>
        public Dictionary<CompanionData, bool> companionVisibilityOverride = new Dictionary<CompanionData, bool>();
        /// <summary>
        /// Entries here replace the unlocked-list default in GetCompanionUsability, but only after
        /// the disabled flag and the visibility check have passed.
        /// </summary>
        public Dictionary<CompanionData, bool> companionUsabilityOverride = new Dictionary<CompanionData, bool>();
        public AvatarSparkData sparkData = new AvatarSparkData();
        public int maxSparksForCrafting = 1;
        public List<string> unlockOverlaysDisplayed = new List<string>();
        public AvatarEquipment.AvatarEquipmentData equipment = new AvatarEquipment.AvatarEquipmentData();
        public Dictionary<HomeBaseRoom, int> roomMusicLevels = new Dictionary<HomeBaseRoom, int>
        {
            [HomeBaseRoom.Cellar] = 0,
            [HomeBaseRoom.Hearth] = 1,
            [HomeBaseRoom.Workshop] = 1,
            [HomeBaseRoom.Kitchen] = 0,
        };

        /// <summary>
        /// Compares against the Unity object name of each BiomeData asset, not its displayName.
        /// </summary>
        public bool IsBiomeUnlocked(string id) => 
            currentBiomes.Any(x => x.name == id) || 
            pastBiomes.Any(x => x.name == id);

        /// <summary>
        /// Returns the first expedition whose quest has the given name, or null; expeditions
        /// without a quest are skipped.
        /// </summary>
        public ExpeditionData GetExpeditionByQuestId(string id) => 
            availableExpeditions.FirstOrDefault(x => x.quest != null && x.quest.name == id);

        /// <summary>
        /// Adds or overwrites the override. Hiding a companion also removes it from
        /// selectedCompanions so it cannot stay chosen, but showing it again does not reselect it.
        /// </summary>
        public void SetCompanionVisibility(CompanionData companionData, bool visible)
        {
            if (!companionVisibilityOverride.ContainsKey(companionData))
            {
                companionVisibilityOverride.Add(companionData, visible);
            }
            else
            {
                companionVisibilityOverride[companionData] = visible;
            }
            
            if(!visible) selectedCompanions.Remove(companionData);
        }

        /// <summary>
        /// An override decides the answer when present; otherwise a companion is visible exactly
        /// when it is unlocked.
        /// </summary>
        public bool GetCompanionVisibility(CompanionData companionData)
        {
            if (!companionVisibilityOverride.TryGetValue(companionData, out bool visible))
            {
                return unlockedCompanions.Contains(companionData);
            }
            return visible;
        }

        public void SetCompanionUsability(CompanionData companionData, bool usable)
        {
            if (!companionUsabilityOverride.ContainsKey(companionData))
            {
                companionUsabilityOverride.Add(companionData, usable);
            }
            else
            {
                companionUsabilityOverride[companionData] = usable;
            }
            
            if(!usable) selectedCompanions.Remove(companionData);
        }

        /// <summary>
        /// Checks run in order: a disabled asset or a hidden companion gives false, then an
        /// override decides, and with no override the companion is usable only if unlocked. For
        /// example, an unlocked companion with a false visibility override is unusable even if its
        /// usability override is true.
        /// </summary>
        public bool GetCompanionUsability(CompanionData companionData)
        {
            if (companionData.disabled) return false;
            if (!GetCompanionVisibility(companionData)) return false;
            
            if (!companionUsabilityOverride.TryGetValue(companionData, out bool visible))
            {
                return unlockedCompanions.Contains(companionData);
            }
            return visible;
        }
        
        /// <summary>
        /// Works on a copy, so upgradedCompanions is left unchanged. Umbra is dropped when Cinnabar
        /// is not also upgraded; with both or neither present the copy is returned as it is.
        /// SingleOrDefault throws if two upgraded companions share either name.
        /// </summary>
        public List<CompanionData> GetFinalBossCompanions()
        {
            var finalCompanions = new List<CompanionData>(upgradedCompanions);

            var umbra = finalCompanions.SingleOrDefault(c => c.name == "Umbra");
            var cinnabar = finalCompanions.SingleOrDefault(c => c.name == "Cinnabar");

            if (umbra != null && cinnabar == null)
            {
                finalCompanions.Remove(umbra);           
            }
            
            return finalCompanions;
        }

        public async System.Threading.Tasks.Task GenerateAvailableExpeditions(LinearTable beastLevelTable)
        {
            // Clears only expeditions without a quest, so quest expeditions survive every
            // regeneration.
            availableExpeditions.RemoveAll(x => x.quest == null);

            Debug.Log($"Generating expeditions for {currentBiomes.Count + pastBiomes.Count} biomes");
            
            foreach (var biome in currentBiomes)
            {
                if (!biome.generatesRandomExpeditions) continue;
                    
                // Awaited one call at a time: each call reads availableExpeditions to avoid pins
                // already taken, so its result must be added before the next call starts.
                ExpeditionData normalExpedition = await GenerateExpedition(beastLevelTable, biome, false);
                if (normalExpedition != null)
                {
                    Debug.Log($"Generated normal expedition for current biome: {normalExpedition}");
                    availableExpeditions.Add(normalExpedition);
                }
                else
                {
                    Debug.LogWarning($"Failed to generate normal expedition for current biome {biome}");
                }

                normalExpedition = await GenerateExpedition(beastLevelTable, biome, true);
                if (normalExpedition != null)
                {
                    Debug.Log($"Generated challenging expedition for current biome: {normalExpedition}");
                    availableExpeditions.Add(normalExpedition);
                }
                else
                {
                    Debug.LogWarning($"Failed to generate challenging expedition for current biome {biome}");
                }
            }
            foreach (var biome in pastBiomes)
            {
                if (!biome.generatesRandomExpeditions) continue;
                    
                // Past biomes pass their maxBeastLevel as an override, so renown and the
                // challenging bonus do not apply; with a maximum of 3 the level ends up 2, 3 or 4.
                ExpeditionData normalExpedition = await GenerateExpedition(beastLevelTable, biome, false, biome.maxBeastLevel);
                if (normalExpedition != null)
                {
                    Debug.Log($"Generated expedition for past biome: {normalExpedition}");
                    availableExpeditions.Add(normalExpedition);
                }
                else
                {
                    Debug.LogWarning($"Failed to generate challenging expedition for past biome {biome}");
                }
            }
        }
        
        /// <summary>
        /// Builds one random expedition for a biome, or returns null when no beast is chosen. A
        /// levelOverride of -1 means the level comes from the renown table.
        /// </summary>
        async System.Threading.Tasks.Task<ExpeditionData> GenerateExpedition(LinearTable beastLevelTable,
            BiomeData biomeData, bool isChallenging, int levelOverride = -1)
        {
            // Only non-quest expeditions are checked for pin clashes, and these include ones added
            // earlier in the same regeneration.
            List<ExpeditionData> otherExpeditions = availableExpeditions.Where(e => !e.hasQuest).ToList();
            BeastIdentity chosenBeast = SelectBeast(biomeData, otherExpeditions);
            if (chosenBeast == null) return null;
            
            int beastLevel = 0;
            if (levelOverride == -1)
            {
                // The table value for the current renown is capped at the biome maximum. For
                // example, a table value of 5 with maxBeastLevel 4 gives 4, which becomes 6 if
                // challenging and then 5 to 7 after the random offset.
                beastLevel = Mathf.Min(beastLevelTable.GetValue(renownLevel), biomeData.maxBeastLevel);
                if (isChallenging) beastLevel += 2;
            }
            else
            {
                beastLevel = levelOverride;
            }
            beastLevel += Random.Range(-1, 2); //add a random -1, 0, or 1

            int pinIndex = -1;
            string locationName = "";
            int debugIndex = 0;
            // Retries until no other listed expedition in this biome uses the pin. Each name maps
            // to one fixed pin, so two names that land on the same pin count as the same spot.
            while (pinIndex == -1 || otherExpeditions.Any(e => e.biome == biomeData && e.pinIndex == pinIndex))
            {
                locationName = VoHelp.PickRandomFromArray(biomeData.locationNames);
                // Seeding from the name makes the same location name always map to the same pin.
                // The global Random state is restored afterwards, so later picks stay random.
                Random.State previousState = Random.state;
                Random.InitState(locationName.GetHashCode());
                pinIndex = Random.Range(0, biomeData.locationCount);
                Random.state = previousState;
                
                debugIndex++;
                // Gives up after 1000 attempts, which happens when every pin the location names
                // can reach is already taken.
                if(debugIndex > 999) throw new System.Exception($"Could not find a valid unused pin location while generating an expedition for biome \"{biomeData.address}\" (which has {biomeData.locationCount} possible pin locations)");
            }
            
            // The description passes helpText to the localizer with locationName as its argument,
            // and the display name appends " Attack" to the beast's name.
            return new ExpeditionData
            {
                biome = biomeData,
                beast = new BeastData(chosenBeast, beastLevel),
                pinIndex = pinIndex,
                locationName = locationName,
                description = await Localizer.GetString(biomeData.helpText, locationName),
                displayName = chosenBeast.displayName + " Attack",
            };
        }
        
        BeastIdentity SelectBeast(BiomeData biome, List<ExpeditionData> otherExpeditions)
        {
            return null;
        }
    }
}
