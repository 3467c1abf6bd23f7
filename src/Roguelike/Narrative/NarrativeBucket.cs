/*
 * Data asset for one group of dialogues. It sets which trigger and trigger details select the
 * group, the extra conditions that must hold, the ordered list of dialogues, its priority among
 * matching buckets, and what happens once its dialogues run out.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using Data;
using Galnefen.AssetManagement;

namespace BeastBreaker.Roguelike.Narrative
{
    [UnityEngine.CreateAssetMenu]
    public class NarrativeBucket : AddressableScriptableObject
    {
        public NarrativeTrigger trigger;

        [ShowIfEnum("trigger", nameof(NarrativeTrigger.UnlockMindmapNode))]
        public string nodeId;

        [ShowIfEnum("trigger", nameof(NarrativeTrigger.Activity))]
        public ActivityType activityType;

        [ShowIfEnum("trigger", nameof(NarrativeTrigger.BeastStart), nameof(NarrativeTrigger.BeastEnd))]
        public BeastClass beastClass;

        public List<NarrativeCondition> conditions;
        public List<DataTableRef> dialogues;

        /// <summary>
        /// Lower values win, because the controller sorts matching buckets in ascending order and
        /// takes the first one.
        /// </summary>
        public int priority;
        public RepeatBehavior repeatBehavior;
        [ShowIfEnum("trigger", nameof(NarrativeTrigger.Activity))]
        public TriggerMoment triggerMoment = TriggerMoment.After;

        /// <summary>
        /// False only for DontRepeat. The controller treats a non-repeating bucket as exhausted
        /// once its last dialogue has played.
        /// </summary>
        public bool doesRepeat => repeatBehavior != RepeatBehavior.DontRepeat;
    }
}
