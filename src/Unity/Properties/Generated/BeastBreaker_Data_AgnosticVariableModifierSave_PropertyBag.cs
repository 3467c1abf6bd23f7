/*
 * Lets Unity.Properties visitors read and write the three saved fields of a variable modifier: its
 * float value, the operation it applies, and its int priority. Each nested property class maps one
 * name to one public field with a plain getter and setter. The constructor adds them in the order
 * value, operation, priority.
 */
using BeastBreaker.Data;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for AgnosticVariableModifierSave.
    /// </summary>
    class BeastBreaker_Data_AgnosticVariableModifierSave_PropertyBag : ContainerPropertyBag<AgnosticVariableModifierSave>
    {
        public BeastBreaker_Data_AgnosticVariableModifierSave_PropertyBag()
        {
            AddProperty(new value_Property());
            AddProperty(new operation_Property());
            AddProperty(new priority_Property());
        }

        class value_Property : Property<AgnosticVariableModifierSave, float>
        {
            public override string Name => "value";
            public override bool IsReadOnly => false;
            public override float GetValue(ref AgnosticVariableModifierSave container) => container.value;
            public override void SetValue(ref AgnosticVariableModifierSave container, float value) => container.value = value;
        }

        /// <summary>
        /// The operation is an enum nested in AgnosticVariableModifier, so the saved form holds it
        /// as that enum value directly.
        /// </summary>
        class operation_Property : Property<AgnosticVariableModifierSave, AgnosticVariableModifier.Operation>
        {
            public override string Name => "operation";
            public override bool IsReadOnly => false;
            public override AgnosticVariableModifier.Operation GetValue(ref AgnosticVariableModifierSave container) => container.operation;
            public override void SetValue(ref AgnosticVariableModifierSave container, AgnosticVariableModifier.Operation value) => container.operation = value;
        }

        /// <summary>
        /// Priority is kept as given; this bag does no checking of range or ordering.
        /// </summary>
        class priority_Property : Property<AgnosticVariableModifierSave, int>
        {
            public override string Name => "priority";
            public override bool IsReadOnly => false;
            public override int GetValue(ref AgnosticVariableModifierSave container) => container.priority;
            public override void SetValue(ref AgnosticVariableModifierSave container, int value) => container.priority = value;
        }
    }
}
