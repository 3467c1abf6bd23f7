/*
 * Lets Unity.Properties visitors read a dialogue story's id and its ordered list of phases by
 * name. Through the phase and event bags, a visitor can go from a story to each phase and on to
 * the type and id of each required event.
 */
using System.Collections.Generic;
using BeastBreaker.Dialogue;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for DialogueStory.
    /// </summary>
    class BeastBreaker_Dialogue_DialogueStory_PropertyBag : ContainerPropertyBag<DialogueStory>
    {
        public BeastBreaker_Dialogue_DialogueStory_PropertyBag()
        {
            AddProperty(new id_Property());
            // The list bag for List<DialogueStoryPhase> is registered before the phases property
            // is added, as in the phase and modifier-group bags.
            PropertyBag.RegisterList<DialogueStory, List<DialogueStoryPhase>, DialogueStoryPhase>();
            AddProperty(new phases_Property());
        }

        class id_Property : Property<DialogueStory, string>
        {
            public override string Name => "id";
            public override bool IsReadOnly => false;
            public override string GetValue(ref DialogueStory container) => container.id;
            public override void SetValue(ref DialogueStory container, string value) => container.id = value;
        }

        class phases_Property : Property<DialogueStory, List<DialogueStoryPhase>>
        {
            public override string Name => "phases";
            public override bool IsReadOnly => false;
            public override List<DialogueStoryPhase> GetValue(ref DialogueStory container) => container.phases;
            public override void SetValue(ref DialogueStory container, List<DialogueStoryPhase> value) => container.phases = value;
        }
    }
}
