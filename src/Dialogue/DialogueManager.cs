using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle;
using Galnefen.AssetManagement;

namespace BeastBreaker.Dialogue
{
    /// <summary>
    /// Tracks the dialogue events that are active and completed, how far each story has got, and
    /// which scripts play at a trigger. Stories and scripts come from the two databases.
    /// </summary>
    public class DialogueManager
    {
        private readonly ScriptMetadataDatabase scriptDatabase = new ScriptMetadataDatabase();
        public StoryDatabase storyDatabase = new StoryDatabase();

        public List<DialogueEvent> activeEvents { get; } = new List<DialogueEvent>();
        private readonly List<DialogueEvent> completedEvents = new List<DialogueEvent>();

        /// <summary>
        /// Story id to the index of its current phase; a story past its last phase is finished.
        /// </summary>
        public Dictionary<string, int> storyProgress { get; } = new Dictionary<string, int>();

        public event Action<DialogueEvent> onEventActivated;
        public event Action<DialogueEvent> onEventDeactivated;

        public void ActivateEvent(DialogueEvent evt)
        {
            activeEvents.Add(evt);
            onEventActivated?.Invoke(evt);
        }

        /// <summary>
        /// Records the event as completed, deactivating it if it was active, and moves on every
        /// story whose current phase it finishes.
        /// </summary>
        public void CompleteEvent(DialogueEvent evt)
        {
            completedEvents.Add(evt);
            if (activeEvents.Remove(evt))
                onEventDeactivated?.Invoke(evt);

            foreach (var story in storyDatabase.stories)
            {
                storyProgress.TryGetValue(story.id, out var phase);
                while (phase < story.phases.Count && story.phases[phase].requiredEvents.All(IsEventCompleted))
                    phase++;
                storyProgress[story.id] = phase;
            }
        }

        /// <summary>
        /// Completes every active event with this id.
        /// </summary>
        public void CompleteEvent(string id)
        {
            foreach (var evt in activeEvents.Where(e => e.id == id).ToList())
                CompleteEvent(evt);
        }

        private bool IsEventCompleted(DialogueEvent evt)
        {
            return completedEvents.Any(e => e.type == evt.type && e.id == evt.id);
        }

        public bool DoesStoryExist(string id)
        {
            return storyDatabase.stories.Any(s => s.id == id);
        }

        /// <summary>
        /// The story's current phase, or null when the story is unknown or finished.
        /// </summary>
        public DialogueStoryPhase GetStoryPhase(string id)
        {
            var story = storyDatabase.stories.FirstOrDefault(s => s.id == id);
            storyProgress.TryGetValue(id, out var phase);
            return story != null && phase < story.phases.Count ? story.phases[phase] : null;
        }

        /// <summary>
        /// A companion can be talked to while a TalkToNpc event for it is active.
        /// </summary>
        public bool IsAccessPointEnabled(CompanionId companion)
        {
            return activeEvents.Any(e => e.type == DialogueEventType.TalkToNpc && e.id == companion.ToString());
        }

        public bool IsConditionFulfilled(DialogueCondition condition)
        {
            return IsConditionFulfilled(condition.type, condition.id, condition.intValue);
        }

        public bool IsConditionFulfilled(DialogueConditionType type, string id, int intValue)
        {
            switch (type)
            {
                case DialogueConditionType.EventActive:
                    return activeEvents.Any(e => e.id == id);
                case DialogueConditionType.EventCompleted:
                    return completedEvents.Any(e => e.id == id);
                case DialogueConditionType.StoryPhase:
                    return storyProgress.TryGetValue(id, out var phase) && phase >= intValue;
                default:
                    throw new ArgumentException($"Unknown dialogue condition type {type}");
            }
        }

        public IEnumerable<DialogueScriptMetadata> GetAllMetadata()
        {
            return scriptDatabase.scripts;
        }

        public DialogueScriptMetadata GetMetadata(string id)
        {
            return scriptDatabase.scripts.FirstOrDefault(s => s.id == id);
        }

        /// <summary>
        /// Plays, in database order, the scripts of this trigger whose conditions all hold,
        /// through the battle scene's dialogue triggers. Without those nothing plays.
        /// </summary>
        public async Task Trigger(DialogueScriptTrigger trigger)
        {
            var scripts = scriptDatabase.scripts
                .Where(s => s.trigger == trigger && s.conditions.All(IsConditionFulfilled))
                .ToArray();
            var battleDialogue = UnityEngine.Object.FindObjectOfType<BattleDialogueTriggers>();
            if (scripts.Length > 0 && battleDialogue != null)
                await battleDialogue.PlayDialogue(scripts);
        }
    }
}
