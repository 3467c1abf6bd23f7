/*
 * Lets Unity.Properties visitors read and write a dialogue event's type and string id by name.
 * DialogueGameStateEvent and DialogueStoryPhase hold DialogueEvent values, so their bags lead into
 * this one.
 */
using BeastBreaker.Dialogue;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for DialogueEvent.
    /// </summary>
    class BeastBreaker_Dialogue_DialogueEvent_PropertyBag : ContainerPropertyBag<DialogueEvent>
    {
        /// <summary>
        /// Only these two fields are registered, so any other member of DialogueEvent stays out of
        /// reach of visitors using this bag.
        /// </summary>
        public BeastBreaker_Dialogue_DialogueEvent_PropertyBag()
        {
            AddProperty(new type_Property());
            AddProperty(new id_Property());
        }

        class type_Property : Property<DialogueEvent, DialogueEventType>
        {
            public override string Name => "type";
            public override bool IsReadOnly => false;
            public override DialogueEventType GetValue(ref DialogueEvent container) => container.type;
            public override void SetValue(ref DialogueEvent container, DialogueEventType value) => container.type = value;
        }

        class id_Property : Property<DialogueEvent, string>
        {
            public override string Name => "id";
            public override bool IsReadOnly => false;
            public override string GetValue(ref DialogueEvent container) => container.id;
            public override void SetValue(ref DialogueEvent container, string value) => container.id = value;
        }
    }
}
