/*
 * Lets Unity.Properties visitors reach the two parts of a game-state dialogue event: the
 * DialogueEvent it stands for, and the array of DialogueCondition values attached to it. Both are
 * returned and replaced whole. A visitor descending into them continues through the DialogueEvent
 * and DialogueCondition bags.
 */
using BeastBreaker.Dialogue;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for DialogueGameStateEvent.
    /// </summary>
    class BeastBreaker_Dialogue_DialogueGameStateEvent_PropertyBag : ContainerPropertyBag<DialogueGameStateEvent>
    {
        public BeastBreaker_Dialogue_DialogueGameStateEvent_PropertyBag()
        {
            // Added in this order: the event first, then the conditions.
            AddProperty(new dialogueEvent_Property());
            AddProperty(new conditions_Property());
        }

        class dialogueEvent_Property : Property<DialogueGameStateEvent, DialogueEvent>
        {
            public override string Name => "dialogueEvent";
            public override bool IsReadOnly => false;
            public override DialogueEvent GetValue(ref DialogueGameStateEvent container) => container.dialogueEvent;
            public override void SetValue(ref DialogueGameStateEvent container, DialogueEvent value) => container.dialogueEvent = value;
        }

        /// <summary>
        /// Setting this replaces the array reference; a null array passes through unchanged.
        /// </summary>
        class conditions_Property : Property<DialogueGameStateEvent, DialogueCondition[]>
        {
            public override string Name => "conditions";
            public override bool IsReadOnly => false;
            public override DialogueCondition[] GetValue(ref DialogueGameStateEvent container) => container.conditions;
            public override void SetValue(ref DialogueGameStateEvent container, DialogueCondition[] value) => container.conditions = value;
        }
    }
}
