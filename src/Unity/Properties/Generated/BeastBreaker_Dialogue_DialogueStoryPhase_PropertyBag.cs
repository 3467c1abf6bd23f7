/*
 * Exposes a story phase's list of required dialogue events to Unity.Properties. A visitor can walk
 * from the phase into the type and id of each DialogueEvent.
 */
using System.Collections.Generic;
using BeastBreaker.Dialogue;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for DialogueStoryPhase.
    /// </summary>
    class BeastBreaker_Dialogue_DialogueStoryPhase_PropertyBag : ContainerPropertyBag<DialogueStoryPhase>
    {
        public BeastBreaker_Dialogue_DialogueStoryPhase_PropertyBag()
        {
            // Registers a bag for List<DialogueEvent> so the property system can step into the
            // list's items.
            PropertyBag.RegisterList<DialogueStoryPhase, List<DialogueEvent>, DialogueEvent>();
            AddProperty(new requiredEvents_Property());
        }

        class requiredEvents_Property : Property<DialogueStoryPhase, List<DialogueEvent>>
        {
            public override string Name => "requiredEvents";
            public override bool IsReadOnly => false;
            public override List<DialogueEvent> GetValue(ref DialogueStoryPhase container) => container.requiredEvents;
            public override void SetValue(ref DialogueStoryPhase container, List<DialogueEvent> value) => container.requiredEvents = value;
        }
    }
}
