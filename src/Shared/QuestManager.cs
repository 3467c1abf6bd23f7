/*
 * Tracks which quest assets are completed and turns open quests into expeditions on the avatar.
 * Init loads every QuestData asset. SetupNewQuests waits for that load, restores expeditions for
 * quests with active dialogue events, resets a partly finished final-boss chain, and then offers
 * each quest whose requirements all pass. CompleteQuest records completion, removes the quest's
 * expeditions, applies its unlock rewards to avatar data, and completes the matching dialogue
 * event. All of this reads and writes GlobalGameData.I.avatarData and dialogueManager.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityAsync;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Dialogue;

namespace BeastBreaker.Shared {
    public class QuestManager {
        /// <summary>
        /// Raised only on a quest's first completion, with giveRewards as the caller passed it,
        /// before the New Game Plus override.
        /// </summary>
        public Action<QuestData, bool> onQuestCompleted;
        private List<QuestData> allQuests;
        private HashSet<QuestData> completedQuests;
        public IEnumerable<QuestData> allCompletedQuests => completedQuests;

        /// <summary>
        /// The four final-boss quest names; SetupNewQuests keeps their completions only when all
        /// four are done.
        /// </summary>
        private List<string> finalQuests;

        /// <summary>
        /// Victory is judged by the last final-boss quest's asset name alone.
        /// </summary>
        public bool didWinGame => completedQuests.Any(q => q.name == "Q25d_FinalBoss");

        public QuestManager() {
            completedQuests = new HashSet<QuestData>();
            finalQuests = new List<string>() {
                "Q25_FinalBoss",
                "Q25b_FinalBoss",
                "Q25c_FinalBoss",
                "Q25d_FinalBoss"
            };
        }

        public async Task Init() {
            var handle = Addressables.LoadAssetsAsync<QuestData>("QuestData", null);
            await handle.Task;
            allQuests = handle.Result as List<QuestData>;
        }

        /// <summary>
        /// Linear search on the exact, case-sensitive asset name; returns null when nothing
        /// matches.
        /// </summary>
        public QuestData GetQuest(string id) {
            foreach (var quest in allQuests) {
                if (quest.name.Equals(id))
                    return quest;
            }

            return null;
        }

        public async Task SetupNewQuests() {
            // Polls until Init has assigned the list, so this may be started before Init finishes.
            await Await.Until(() => allQuests != null);

            // Restore expeditions for quests that still have an active event
            foreach (var evt in GlobalGameData.I.dialogueManager.activeEvents) {
                if (evt.type == DialogueEventType.Quest) {
                    // An active quest event marks its quest as open again, and the expedition is
                    // recreated. AddQuestExpedition logs and returns for a null quest or one that
                    // already has an expedition.
                    var quest = GetQuest(evt.id);
                    if (quest != null)
                        UncompleteQuest(quest);
                    AddQuestExpedition(quest);
                }
            }

            // If only some of the finals are completed, all of them are uncompleted so the
            // sequence restarts: 2 of 4 done clears both, 4 of 4 keeps them.
            var completedFinal = completedQuests.Where(x => finalQuests.Contains(x.name)).ToArray();
            if (completedFinal.Length < finalQuests.Count) {
                foreach (var final in completedFinal)
                    UncompleteQuest(final);
            }

            foreach (var quest in allQuests) {
                if (completedQuests.Contains(quest))
                    continue;

                if (GlobalGameData.I.avatarData.availableExpeditions.Any(x => x.quest == quest))
                    continue;

                // Each requirement present adds 1 to total, and 1 to passed when met. A quest with
                // no requirements has total 0 and is always offered. E.g. renown 3 required plus a
                // finished required quest, with avatar renown 2, gives total 2 and passed 1, so it
                // is not offered.
                int total = 0;
                int passed = 0;
                // Early-visibility renown takes precedence; when set, renownRequired is not
                // checked here.
                if (quest.earlyVisibility.renownRequired > 0) {
                    total++;
                    if (GlobalGameData.I.avatarData.renownLevel >= quest.earlyVisibility.renownRequired)
                        passed++;
                } else if (quest.renownRequired > 0) {
                    total++;
                    if (GlobalGameData.I.avatarData.renownLevel >= quest.renownRequired)
                        passed++;
                }

                if (quest.requiredQuest != null) {
                    total++;
                    if (completedQuests.Contains(quest.requiredQuest))
                        passed++;
                }

                // The whole array counts as one requirement, met only when every listed quest is
                // completed.
                if (quest.moreRequiredQuests != null && quest.moreRequiredQuests.Length > 0) {
                    total++;
                    bool allConditionsMet = true;
                    foreach (var requiredQuest in quest.moreRequiredQuests) {
                        if (!completedQuests.Contains(requiredQuest)) {
                            allConditionsMet = false;
                            break;
                        }
                    }

                    if (allConditionsMet)
                        passed++;
                }

                if (!string.IsNullOrEmpty(quest.condition)) {
                    total++;
                    // The condition string is parsed again on every call.
                    var qCondition = DialogueParser.ParseCondition(quest.condition);
                    if (GlobalGameData.I.dialogueManager.IsConditionFulfilled(qCondition))
                        passed++;
                }

                if (total == passed)
                    AddQuestExpedition(quest);
            }
        }

        /// <summary>
        /// Returns the new expedition, or null for a null quest or a quest that already has one;
        /// the beast is built from the quest's identity and level.
        /// </summary>
        public ExpeditionData AddQuestExpedition(QuestData quest) {
            if (quest == null) {
                Debug.LogError("Trying to create quest expedition with a null value!");
                return null;
            }

            if (GlobalGameData.I.avatarData.availableExpeditions.Any(x => x.quest == quest)) {
                Debug.LogWarning("Trying to create quest expedition but the quest " + quest.name + " already has one!");
                return null;
            }

            ExpeditionData questExpedition = new ExpeditionData {
                quest = quest,
                beast = new BeastData(quest.beastIdentity, quest.beastLevel),
                biome = quest.biome,
                cluesFound = 0,
                locationName = quest.locationName
            };

            GlobalGameData.I.avatarData.availableExpeditions.Add(questExpedition);
            return questExpedition;
        }

        public void CompleteQuest(QuestData questData, bool giveRewards = true) {
            // Completing a quest again only logs a warning. Its expeditions are still removed and
            // its rewards applied once more.
            if (completedQuests.Contains(questData)) {
                Debug.LogWarning("QuestManager attempted to complete quest \"" + questData.address + "\" but it was already in the list of completed quest");
            } else {
                Debug.Log("QuestManager marked quest \"" + questData.address + "\" as completed");
                completedQuests.Add(questData);
                onQuestCompleted?.Invoke(questData, giveRewards);
            }

            GlobalGameData.I.avatarData.availableExpeditions.RemoveAll((x) => x.quest == questData);

            // Quests flagged for New Game Plus give no rewards in a normal game.
            if (questData.onlyRewardInNewGamePlus && !(GlobalGameData.I.avatarData.isNewGamePlus))
                giveRewards = false;

            if (!giveRewards)
                return;

            var avatarData = GlobalGameData.I.avatarData;

            if (questData.unlockBiome != null) {
                // Checks both current and past biomes, so a biome is never unlocked twice.
                if (avatarData.currentBiomes.Contains(questData.unlockBiome) || avatarData.pastBiomes.Contains(questData.unlockBiome))
                    Debug.LogWarning("QuestManager attempted to unlock biome \"" + questData.unlockBiome.address + "\" for completing quest \"" + questData.address + "\" but it's already unlocked");
                else {
                    // Unless the quest keeps them, current biomes move to past biomes, so the new
                    // biome replaces them.
                    if (!questData.keepCurrentBiomesOnUnlock) {
                        avatarData.pastBiomes.AddRange(avatarData.currentBiomes);
                        avatarData.currentBiomes.Clear();
                    }

                    avatarData.currentBiomes.Add(questData.unlockBiome);
                }
            }

            if (questData.unlockCompanion != null)
                avatarData.unlockedCompanions.Add(questData.unlockCompanion);

            if (questData.unlockUpgrading)
                avatarData.unlockedUpgrading = true;

            if (questData.unlockRecycling)
                avatarData.unlockedRecycling = true;

            if (questData.unlockConditions)
                avatarData.unlockedConditions = true;

            if (questData.unlockArcane)
                avatarData.unlockedArcane = true;

            if (questData.increaseSparkLimit) {
                // Capped at 3: completing another such quest at 3 leaves it at 3.
                if (avatarData.maxSparksForCrafting < 3)
                    avatarData.maxSparksForCrafting++;
            }

            if (questData.increaseCompanionSlots) {
                // Same cap of 3 as the spark limit.
                if (avatarData.companionSlots < 3)
                    avatarData.companionSlots++;
            }

            if (questData.unlockEquipment.Length > 0) {
                foreach (var equipment in questData.unlockEquipment)
                    avatarData.equipment.AddToInventory(equipment, true);
            }

            // Only a level above 0 changes the room's music level.
            if (questData.homeBaseRoomLevel.level > 0)
                avatarData.roomMusicLevels[questData.homeBaseRoomLevel.room] = questData.homeBaseRoomLevel.level;

            if (questData.companionVisibility.companionData != null)
                avatarData.SetCompanionVisibility(questData.companionVisibility.companionData, questData.companionVisibility.isVisible);

            if (questData.companionUsability.companionData != null)
                avatarData.SetCompanionUsability(questData.companionUsability.companionData, questData.companionUsability.isUsable);

            if (questData.unlockWeaponType != WeaponType.None)
                avatarData.equipment.UnlockWeapon(questData.unlockWeaponType);

            if (questData.upgradeCompanions != null) {
                foreach (var upgradeCompanion in questData.upgradeCompanions) {
                    // Skips companions already upgraded, so the list holds no duplicates.
                    if (!avatarData.upgradedCompanions.Contains(upgradeCompanion))
                        avatarData.upgradedCompanions.Add(upgradeCompanion);
                }
            }

            // quest can complete a story even if it's never been activated
            var dialogueManager = GlobalGameData.I.dialogueManager;
            // Without an active event for this quest, the current phase of each stored story is
            // searched for a required quest event with this name. The outer loop doesn't stop, so
            // the last story that matches wins.
            var activeEvent = dialogueManager.activeEvents.FirstOrDefault(x => x.type == DialogueEventType.Quest && x.id.Equals(questData.name));
            if (activeEvent == null) {
                foreach (var storyProgress in dialogueManager.storyProgress) {
                    // Stories kept in save data but no longer defined are skipped.
                    if (!dialogueManager.DoesStoryExist(storyProgress.Key)) {
                        Debug.LogWarning("No story with id \"" + storyProgress.Key + "\" exists, the story may have been removed but is leftover in the save data");
                        continue;
                    }

                    var storyPhase = dialogueManager.GetStoryPhase(storyProgress.Key);
                    if (storyPhase != null) {
                        foreach (var requiredEvent in storyPhase.requiredEvents) {
                            if (requiredEvent.type == DialogueEventType.Quest && requiredEvent.id == questData.name) {
                                activeEvent = requiredEvent;
                                break;
                            }
                        }
                    }
                }
            }

            if (activeEvent != null)
                dialogueManager.CompleteEvent(activeEvent);

            if (!string.IsNullOrEmpty(questData.triggerScriptEvent)) {
                // record that we went through a quest flow, so we can complete it
                DialogueEvent evt = new DialogueEvent();
                evt.id = questData.triggerScriptEvent;
                evt.type = DialogueEventType.Quest;
                dialogueManager.ActivateEvent(evt);
                dialogueManager.CompleteEvent(questData.triggerScriptEvent);
            }
        }

        /// <summary>
        /// Removes the quest, then recursively any completed quest whose chainedQuest is this one.
        /// SingleOrDefault throws if more than one completed quest chains to it.
        /// </summary>
        public void UncompleteQuest(QuestData quest) {
            if (completedQuests.Contains(quest))
                completedQuests.Remove(quest);

            var chainedQuest = completedQuests.SingleOrDefault(q => q.chainedQuest == quest);
            if (chainedQuest != null)
                UncompleteQuest(chainedQuest);
        }
    }
}
