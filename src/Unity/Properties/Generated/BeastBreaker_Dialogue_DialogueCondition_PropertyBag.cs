/*
 * Lets Unity.Properties visitors read and write a dialogue condition's three fields by name: its
 * type, a string id and an int value. The same bag serves every place a DialogueCondition appears,
 * including the condition arrays of DialogueGameStateEvent and DialogueScriptMetadata.
 */
using BeastBreaker.Dialogue;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for DialogueCondition.
    /// </summary>
    class BeastBreaker_Dialogue_DialogueCondition_PropertyBag : ContainerPropertyBag<DialogueCondition>
    {
        /// <summary>
        /// Properties are visited in the order added: type, id, intValue.
        /// </summary>
        public BeastBreaker_Dialogue_DialogueCondition_PropertyBag()
        {
            AddProperty(new type_Property());
            AddProperty(new id_Property());
            AddProperty(new intValue_Property());
        }

        class type_Property : Property<DialogueCondition, DialogueConditionType>
        {
            public override string Name => "type";
            public override bool IsReadOnly => false;
            public override DialogueConditionType GetValue(ref DialogueCondition container) => container.type;
            public override void SetValue(ref DialogueCondition container, DialogueConditionType value) => container.type = value;
        }

        /// <summary>
        /// id is exposed as is; a null or empty string passes through unchanged.
        /// </summary>
        class id_Property : Property<DialogueCondition, string>
        {
            public override string Name => "id";
            public override bool IsReadOnly => false;
            public override string GetValue(ref DialogueCondition container) => container.id;
            public override void SetValue(ref DialogueCondition container, string value) => container.id = value;
        }

        /// <summary>
        /// intValue is a plain int with no range check here, read and written as stored.
        /// </summary>
        class intValue_Property : Property<DialogueCondition, int>
        {
            public override string Name => "intValue";
            public override bool IsReadOnly => false;
            public override int GetValue(ref DialogueCondition container) => container.intValue;
            public override void SetValue(ref DialogueCondition container, int value) => container.intValue = value;
        }
    }
}
