/*
 * Serializable dialogue state for the save: a phase for each story line id, plus lists of dialogue
 * events grouped by their state.
 */
using System;
using System.Collections.Generic;

namespace BeastBreaker.Save
{
    [Serializable]
    public class BBSaveDialogue
    {
        public List<BBSaveStoryProgression> storyProgression = new List<BBSaveStoryProgression>();
        
        public List<BBSaveDialogueEvent> activeScriptEvents = new List<BBSaveDialogueEvent>();
        public List<BBSaveDialogueEvent> frozenScriptEvents = new List<BBSaveDialogueEvent>();
        public List<BBSaveDialogueEvent> completedEvents = new List<BBSaveDialogueEvent>();
        public List<BBSaveDialogueEvent> activatedGameStateEvents = new List<BBSaveDialogueEvent>();
    }

    [Serializable]
    public class BBSaveStoryProgression
    {
        public string id;
        public int phase;
    }

    [Serializable]
    public class BBSaveDialogueEvent
    {
        /// <summary>
        /// Stored as an int; the parameterless constructor leaves it 0 and id null.
        /// </summary>
        public int type;
        public string id;

        public BBSaveDialogueEvent () { }

        public BBSaveDialogueEvent ( int type, string id )
        {
            this.type = type;
            this.id = id;
        }
    }
}
