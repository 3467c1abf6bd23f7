/*
 * Lets Unity.Properties visitors read and write the five lists in BBSaveDialogue: story
 * progression plus four lists of BBSaveDialogueEvent, named active script, frozen script,
 * completed and activated game-state events. Each list property is added right after a
 * registration for its list type, so a visitor can walk into the elements. The four event lists
 * share one element type, whose bag here exposes each event's type and id.
 */
using System.Collections.Generic;
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveDialogue.
    /// </summary>
    class BeastBreaker_Save_BBSaveDialogue_PropertyBag : ContainerPropertyBag<BBSaveDialogue>
    {
        /// <summary>
        /// Every property here is a list, so every AddProperty is preceded by a RegisterList call
        /// naming the same list and element types the property uses.
        /// </summary>
        public BeastBreaker_Save_BBSaveDialogue_PropertyBag()
        {
            // storyProgression is the one list with BBSaveStoryProgression elements, so its
            // registration differs from the four that follow.
            PropertyBag.RegisterList<BBSaveDialogue, List<BBSaveStoryProgression>, BBSaveStoryProgression>();
            AddProperty(new storyProgression_Property());
            // Each of the four event-list properties gets its own List<BBSaveDialogueEvent>
            // registration, so reordering a property should take its registration line along with
            // it.
            PropertyBag.RegisterList<BBSaveDialogue, List<BBSaveDialogueEvent>, BBSaveDialogueEvent>();
            AddProperty(new activeScriptEvents_Property());
            PropertyBag.RegisterList<BBSaveDialogue, List<BBSaveDialogueEvent>, BBSaveDialogueEvent>();
            AddProperty(new frozenScriptEvents_Property());
            PropertyBag.RegisterList<BBSaveDialogue, List<BBSaveDialogueEvent>, BBSaveDialogueEvent>();
            AddProperty(new completedEvents_Property());
            PropertyBag.RegisterList<BBSaveDialogue, List<BBSaveDialogueEvent>, BBSaveDialogueEvent>();
            AddProperty(new activatedGameStateEvents_Property());
        }

        class storyProgression_Property : Property<BBSaveDialogue, List<BBSaveStoryProgression>>
        {
            public override string Name => "storyProgression";
            public override bool IsReadOnly => false;
            /// <summary>
            /// Returns the stored list object, so a visitor that edits it edits the dialogue save
            /// directly.
            /// </summary>
            public override List<BBSaveStoryProgression> GetValue(ref BBSaveDialogue container) => container.storyProgression;
            public override void SetValue(ref BBSaveDialogue container, List<BBSaveStoryProgression> value) => container.storyProgression = value;
        }

        class activeScriptEvents_Property : Property<BBSaveDialogue, List<BBSaveDialogueEvent>>
        {
            public override string Name => "activeScriptEvents";
            public override bool IsReadOnly => false;
            public override List<BBSaveDialogueEvent> GetValue(ref BBSaveDialogue container) => container.activeScriptEvents;
            /// <summary>
            /// Replaces the whole list reference; the old list is no longer reachable through this
            /// container.
            /// </summary>
            public override void SetValue(ref BBSaveDialogue container, List<BBSaveDialogueEvent> value) => container.activeScriptEvents = value;
        }

        class frozenScriptEvents_Property : Property<BBSaveDialogue, List<BBSaveDialogueEvent>>
        {
            public override string Name => "frozenScriptEvents";
            public override bool IsReadOnly => false;
            public override List<BBSaveDialogueEvent> GetValue(ref BBSaveDialogue container) => container.frozenScriptEvents;
            public override void SetValue(ref BBSaveDialogue container, List<BBSaveDialogueEvent> value) => container.frozenScriptEvents = value;
        }

        class completedEvents_Property : Property<BBSaveDialogue, List<BBSaveDialogueEvent>>
        {
            public override string Name => "completedEvents";
            public override bool IsReadOnly => false;
            public override List<BBSaveDialogueEvent> GetValue(ref BBSaveDialogue container) => container.completedEvents;
            public override void SetValue(ref BBSaveDialogue container, List<BBSaveDialogueEvent> value) => container.completedEvents = value;
        }

        class activatedGameStateEvents_Property : Property<BBSaveDialogue, List<BBSaveDialogueEvent>>
        {
            public override string Name => "activatedGameStateEvents";
            public override bool IsReadOnly => false;
            public override List<BBSaveDialogueEvent> GetValue(ref BBSaveDialogue container) => container.activatedGameStateEvents;
            public override void SetValue(ref BBSaveDialogue container, List<BBSaveDialogueEvent> value) => container.activatedGameStateEvents = value;
        }
    }
}
