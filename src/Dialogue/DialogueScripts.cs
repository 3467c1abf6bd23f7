using System;
using System.Collections.Generic;
using BeastBreaker.AssetManagement;

namespace BeastBreaker.Dialogue
{
    /// <summary>
    /// Moments of the game that play the scripts registered for them.
    /// </summary>
    public enum DialogueScriptTrigger
    {
        EnterScoringScreen
    }

    /// <summary>
    /// What a DialogueCondition checks. Stored as an int in dialogue data, so values keep their
    /// order.
    /// </summary>
    public enum DialogueConditionType
    {
        /// <summary>An event with the id is active.</summary>
        EventActive,
        /// <summary>An event with the id has been completed.</summary>
        EventCompleted,
        /// <summary>The story with the id has reached phase intValue or later.</summary>
        StoryPhase
    }

    [Serializable]
    public class DialogueCondition
    {
        public DialogueConditionType type;
        public string id;
        public int intValue;
    }

    /// <summary>
    /// A conversation script: when it plays, under which conditions, and on which background.
    /// </summary>
    [Serializable]
    public class DialogueScriptMetadata
    {
        public string id;
        public DialogueScriptTrigger trigger;
        public DialogueCondition[] conditions = new DialogueCondition[0];
        public DialogueBackground background;
        public AssetReferenceDialogueData dialogueData;
    }

    [Serializable]
    public class ScriptMetadataDatabase
    {
        public List<DialogueScriptMetadata> scripts = new List<DialogueScriptMetadata>();
    }

    /// <summary>
    /// A phase is done when every one of its required events has been completed.
    /// </summary>
    [Serializable]
    public class DialogueStoryPhase
    {
        public List<DialogueEvent> requiredEvents = new List<DialogueEvent>();
    }

    [Serializable]
    public class DialogueStory
    {
        public string id;
        public List<DialogueStoryPhase> phases = new List<DialogueStoryPhase>();
    }

    [Serializable]
    public class StoryDatabase
    {
        public List<DialogueStory> stories = new List<DialogueStory>();
    }
}
