/*
 * Picks and plays dialogue for game events. Each Play method turns an event into a trigger plus
 * string parameters and calls TriggerDialogue. TriggerDialogue loads all NarrativeBucket assets on
 * first use, filters them by trigger, parameters, conditions and exhaustion, and picks the lowest
 * priority. It then plays that bucket's next dialogue line by line through NarrativeView. Progress
 * for each bucket is an index kept in the narrative state, keyed by bucket address, and
 * GetBucketState, SetBucketState and IncrementDialogueIndex all read and write it there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.Ext;
using Random = UnityEngine.Random;
using Data;

namespace BeastBreaker.Roguelike.Narrative
{
    public class NarrativeController : MonoBehaviour
    {
        // Properties

        public NarrativeState state => RoguelikeToolbox.I.gameState.narrativeState;

        // Caches

        [Galnefen.Attributes.Cached]
        public NarrativeView view;
        /// <summary>
        /// Null until LoadNarrativeBuckets finishes. TriggerDialogue loads it on demand.
        /// </summary>
        private List<NarrativeBucket> allBuckets;

        private void Awake()
        {
            // Kept across scene loads, so dialogue can play in any scene.
            DontDestroyOnLoad(gameObject);
        }

        public async Task LoadNarrativeBuckets()
        {
            // Loads every asset matching the "NarrativeBucket" key. The null callback means no
            // work is done per asset as it loads.
            var handle = Addressables.LoadAssetsAsync<NarrativeBucket>("NarrativeBucket", null);
            var task = handle.Task;
            var buckets = await task;
            allBuckets = buckets as List<NarrativeBucket>;
        }

        public async Task ShowNettle(bool doShowDeck)
        {
            await view.ToggleNettle(true, doShowDeck);
        }

        public async Task HideNettle()
        {
            await view.ToggleNettle(false, false);
        }

        public async Task ShowNPC(string name)
        {
            // Nettle's portrait is hidden first, so only the NPC is shown.
            await HideNettle();
            await view.ToggleNPC(true, name);
        }

        public async Task HideNPC()
        {
            await view.ToggleNPC(false, "");
        }

        public async Task ClearPortraits()
        {
            // Passing doShowDeck as true keeps the in-run Nettle UI visible with its deck. Outside
            // a run it only hides Nettle's display image.
            await view.ToggleNettle(false, true);
            await view.ToggleThistle(false);
            await view.ToggleNPC(false, "");
        }

        public bool AnyValidDialogue(NarrativeTrigger trigger)
        {
            // Runs the same filter and sort as TriggerDialogue but passes no parameters, so it
            // answers only for triggers whose buckets take none. allBuckets must already be
            // loaded, because filtering a null list throws.
            return GetCurrentBucket(trigger) != null; 
        }

        // Public Methods

        private async Task TriggerDialogue(NarrativeTrigger trigger, params string[] parameters)
        {
            // The lazy load covers a trigger that fires before LoadNarrativeBuckets has been
            // called.
            if (allBuckets == null)
            {
                await LoadNarrativeBuckets();
            }

            // Get the current bucket
            var bucket = GetCurrentBucket(trigger, parameters); 
            Debug.Log($"Current bucket: {trigger} ({string.Join(",", parameters)})"); 
            // No matching bucket means this event has no dialogue, and nothing is shown.
            if (bucket == null)
            {
                return;
            }

            // Start / continue a dialogue
            int index = IncrementDialogueIndex(bucket);
            var dialogueData = GetDialogue(bucket, index);

            await view.StartDialogue();
            // Lines play one at a time. Each await finishes only when the view resolves that line.
            foreach (var dialogueLineData in dialogueData.lines)
            {
                await view.PlayLine(dialogueLineData);
            } 
            await view.EndDialogue();
            // Resetting portraits after every dialogue means the next dialogue starts with no
            // portraits and, in a run, with the deck shown.
            await ClearPortraits();
        }
        
        private DialogueData GetDialogue(NarrativeBucket bucket, int index)
        {
            // Get the dialogue
            DataTableRef dialogueRef = bucket.dialogues[index];
            // An unset reference in the bucket's list stops the whole dialogue with an exception
            // that names the bucket and the index.
            if (!dialogueRef.isValid)
            {
                throw new Exception($"Invalid dialogue reference in NarrativeBucket: {bucket.address} ({index})"); 
            }
            return dialogueRef.Get<DialogueData>(); 
        }

        /// <summary>
        /// LINQ runs the filters in order for each bucket, so parameter counts are only checked on
        /// buckets whose trigger matches; a wrong count on one of those throws. Returns null when
        /// no bucket passes every filter.
        /// </summary>
        private NarrativeBucket GetCurrentBucket(NarrativeTrigger trigger, params string[] parameters)
        {
            // Find any buckets with a matching trigger
            var validBuckets = allBuckets
                .Where(b => BucketHasTrigger(b, trigger))
                .Where(b => EvaluateParameters(b, parameters))
                .Where(b => EvaluateConditions(b.conditions))
                .Where(b => !IsBucketExhausted(b))
                .ToList();

            // Sort by ascending priority, then by name
            validBuckets.Sort((a, b) =>
            {
                // Ascending order puts the smallest priority first: with priorities 2 and 0, the
                // bucket with 0 is chosen. Ties fall back to the asset name, so the choice does
                // not depend on load order.
                int comparison = a.priority.CompareTo(b.priority);
                if (comparison == 0)
                {
                    comparison = string.Compare(a.name, b.name);
                }

                return comparison;
            });

            var bucket = validBuckets.FirstOrDefault(); 
            var address = bucket != null ? bucket.address : "NONE"; 
            // The bucket is passed as log context and is null when none was found.
            Debug.Log($"Found bucket for {trigger} trigger: {address}", bucket);
            return bucket; 
        }

        private bool BucketHasTrigger(NarrativeBucket bucket, NarrativeTrigger trigger)
        {
            return bucket.trigger == trigger; 
        }

        private bool IsBucketExhausted(NarrativeBucket bucket)
        {
            Debug.Log($"State Has Bucket {bucket.address}: {state.bucketState.ContainsKey(bucket.address)}"); 
            if (state.bucketState.ContainsKey(bucket.address))
            {
                Debug.Log($"State Of {bucket.address}: {state.bucketState[bucket.address]}"); 
            }
            var index = GetBucketState(bucket.address);
            Debug.Log($"Bucket {bucket.address}: {index} vs {bucket.dialogues.Count}"); 
            // A repeating bucket is never exhausted. Otherwise, with 3 dialogues the stored index
            // goes -1, 0, 1, 2 as they play, and at 2 (Count - 1) the bucket drops out. An empty
            // list gives -1 >= -1, so that bucket is exhausted from the start.
            return !bucket.doesRepeat && (index >= bucket.dialogues.Count - 1);
        }

        /// <summary>
        /// Returns the dialogue index to play now and records the progress. Starting from the
        /// unplayed state of -1, the first call stores and returns 0.
        /// </summary>
        public int IncrementDialogueIndex(NarrativeBucket bucket)
        {
            // Get the current index from state
            var index = GetBucketState(bucket.address); 
            index++; // Increment the index for the next dialogue

            // Get the dialogue 
            var dialogues = bucket.dialogues;
            var numDialogue = dialogues.Count;
            // Still within range, so store the index and play the next dialogue.
            if (index < numDialogue)
            {
                SetBucketState(bucket.address, index);
                return index; 
            }

            // Handile done 
            switch (bucket.repeatBehavior)
            {
                // State stays at the last index, so every later call lands here again and repeats
                // that dialogue.
                case RepeatBehavior.RepeatLast:
                    // Repeat the last line
                    return numDialogue - 1;
                case RepeatBehavior.RepeatAll:
                    // Reset the bucket
                    SetBucketState(bucket.address, 0);
                    return 0;
                case RepeatBehavior.RepeatRandom:
                    // The integer overload excludes the upper bound, giving any index from 0 to
                    // numDialogue - 1. State is not changed, so it stays at the end and every
                    // later call is random too.
                    return Random.Range(0, numDialogue);
                case RepeatBehavior.DontRepeat:
                    // Trying to get the dialogue at an incremented state index for a bucket that doesn't repeat!
                    throw new Exception($"Trying to repeat in NarrativeBucket set to {nameof(RepeatBehavior.DontRepeat)}");
                default:
                    throw new Exception("Unsupported repeat behavior in NarrativeBucket");
            }
        }

        private int GetBucketState(string bucketId)
        {
            if (!state.bucketState.ContainsKey(bucketId))
            {
                // -1 means no dialogue from this bucket has played yet. IncrementDialogueIndex
                // turns it into 0 on the first play.
                return -1; 
            }
            return state.bucketState[bucketId];
        }

        private void SetBucketState(string bucketId, int index)
        {
            // Indexer assignment adds the key if it is missing and overwrites it otherwise.
            state.bucketState[bucketId] = index;
        }

        private bool EvaluateConditions(List<NarrativeCondition> conditions)
        {
            // An empty list passes, since All returns true when there are no elements.
            return conditions.All(c => EvaluateCondition(c));
        }

        private bool EvaluateCondition(NarrativeCondition condition)
        {
            switch (condition.type)
            {
                case NarrativeCondition.Type.MindmapNodeUnlocked:
                    var mindUnlocked = RoguelikeToolbox.I.gameState.metaState.IsNodeUnlocked(condition.node); 
                    // The condition holds when the unlock result equals isTrue, so isTrue set to
                    // false requires the node to be locked.
                    return mindUnlocked == condition.isTrue;
                case NarrativeCondition.Type.OnTier:
                    // Compares the current run tier exactly. For example, tierNumber 2 with isTrue
                    // false passes on every tier except 2.
                    var onTier = RoguelikeToolbox.I.gameState.runState.tier == condition.tierNumber;
                    return onTier == condition.isTrue; 
                default:
                    // A condition left at None also lands here and throws.
                    throw new Exception("Unsupported narrative condition!");
            }
        }

        /// <summary>
        /// Each trigger expects a fixed number of parameters, matching the Play method that raises
        /// it: two for Activity, one for the beast and node triggers, and none for the rest. A
        /// wrong count throws instead of quietly not matching.
        /// </summary>
        private bool EvaluateParameters(NarrativeBucket bucket, params string[] parameters)
        {
            switch (bucket.trigger)
            {
                case NarrativeTrigger.Activity:
                {
                    if (parameters.Length != 2)
                    {
                        throw new Exception($"Recieved wrong number of parameters for {bucket.trigger} -- was expecting 2 and found {parameters.Length}"); 
                    }

                    // A failed parse leaves the enum's default value, so an unrecognised string
                    // can still match a bucket set to that default.
                    Enum.TryParse<ActivityType>(parameters[0], out var activity);
                    Enum.TryParse<TriggerMoment>(parameters[1], out var moment);
                    return bucket.activityType == activity && bucket.triggerMoment == moment; 
                }
                case NarrativeTrigger.BeastStart:
                case NarrativeTrigger.BeastEnd:
                {
                    if (parameters.Length != 1)
                    {
                        throw new Exception($"Recieved wrong number of parameters for {bucket.trigger} -- was expecting 1 and found {parameters.Length}"); 
                    }

                    Enum.TryParse<BeastClass>(parameters[0], out var beastClass);
                    return bucket.beastClass == beastClass; 
                }
                case NarrativeTrigger.UnlockMindmapNode:
                {
                    if (parameters.Length != 1)
                    {
                        throw new Exception($"Recieved wrong number of parameters for {bucket.trigger} -- was expecting 1 and found {parameters.Length}"); 
                    }

                    // Node ids are compared with ordinal string equality.
                    return bucket.nodeId == parameters[0]; 
                }
                default:
                    // Should be no parameters for all the default instance
                    if (parameters.Length != 0)
                    {
                        throw new Exception($"Recieved wrong number of parameters for {bucket.trigger} -- was expecting 0 and found {parameters.Length}"); 
                    }

                    return true; 
            }
        }

        // Narrative Triggers from systems

        public async Task PlayOpenMindmap()
        {
            await TriggerDialogue(NarrativeTrigger.OpenMindMap);
        }

        public async Task PlayRunStart()
        {
            await TriggerDialogue(NarrativeTrigger.StartRun);
        }

        public async Task PlayRunWin()
        {
            await TriggerDialogue(NarrativeTrigger.WinRun);
        }

        public async Task PlayRunLose()
        {
            await TriggerDialogue(NarrativeTrigger.LoseRun);
        }

        public async Task PlayBeastStart(BeastClass beastClass)
        {
            // The enum name is passed as text and parsed back in EvaluateParameters.
            await TriggerDialogue(NarrativeTrigger.BeastStart, beastClass.ToString());
        }

        public async Task PlayBeastEnd(BeastClass beastClass)
        {
            await TriggerDialogue(NarrativeTrigger.BeastEnd,  beastClass.ToString());
        }

        public async Task PlayStartTier()
        {
            await TriggerDialogue(NarrativeTrigger.StartTier);
        }

        public async Task PlayActivity(ActivityType activity, TriggerMoment moment)
        {
            // Order matters: activity comes first, then moment, which is the order
            // EvaluateParameters reads them.
            await TriggerDialogue(NarrativeTrigger.Activity, activity.ToString(), moment.ToString());
        }

        public async Task PlayRest(TriggerMoment moment)
        {
            // Same as PlayActivity, with the activity type fixed.
            await TriggerDialogue(NarrativeTrigger.Activity, ActivityType.Rest.ToString(), moment.ToString()); 
        }

        public async Task PlayShop(TriggerMoment moment)
        {
            await TriggerDialogue(NarrativeTrigger.Activity, ActivityType.Shop.ToString(), moment.ToString());
        }

        public async Task PlayForge(TriggerMoment moment)
        {
            // Forge dialogue uses the Smith activity type.
            await TriggerDialogue(NarrativeTrigger.Activity, ActivityType.Smith.ToString(), moment.ToString());
        }

        public async Task PlayNewAbility(TriggerMoment moment)
        {
            await TriggerDialogue(NarrativeTrigger.Activity, ActivityType.Ability.ToString(), moment.ToString()); 
        }

        public async Task PlayNewMinorRelic(TriggerMoment moment)
        {
            await TriggerDialogue(NarrativeTrigger.Activity, ActivityType.MinorRelic.ToString(), moment.ToString());
        }

        public async Task PlayNewMajorRelic(TriggerMoment moment)
        {
            await TriggerDialogue(NarrativeTrigger.Activity, ActivityType.MajorRelic.ToString(), moment.ToString());
        }

        public async Task PlayMindmapUnlock(string nodeId)
        {
            // The node id is compared with each UnlockMindmapNode bucket's nodeId.
            await TriggerDialogue(NarrativeTrigger.UnlockMindmapNode, nodeId);
        }
    }
}
