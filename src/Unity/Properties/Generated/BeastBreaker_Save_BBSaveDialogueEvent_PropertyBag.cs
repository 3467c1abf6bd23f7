/*
 * Exposes BBSaveDialogueEvent's int type and string id to Unity.Properties visitors as named,
 * writable properties, and neither value is converted.
 */
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveDialogueEvent.
    /// </summary>
    class BeastBreaker_Save_BBSaveDialogueEvent_PropertyBag : ContainerPropertyBag<BBSaveDialogueEvent>
    {
        public BeastBreaker_Save_BBSaveDialogueEvent_PropertyBag()
        {
            AddProperty(new type_Property());
            AddProperty(new id_Property());
        }

        /// <summary>
        /// type is held as a plain int, so SetValue stores any number given; this bag attaches no
        /// meaning or range to it.
        /// </summary>
        class type_Property : Property<BBSaveDialogueEvent, int>
        {
            public override string Name => "type";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveDialogueEvent container) => container.type;
            public override void SetValue(ref BBSaveDialogueEvent container, int value) => container.type = value;
        }

        class id_Property : Property<BBSaveDialogueEvent, string>
        {
            public override string Name => "id";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveDialogueEvent container) => container.id;
            public override void SetValue(ref BBSaveDialogueEvent container, string value) => container.id = value;
        }
    }
}
