/*
 * Exposes a group's list of saved modifiers to Unity.Properties. A visitor can walk from the group
 * into each AgnosticVariableModifierSave and on through that type's bag.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for VariableModifierGroupSave.
    /// </summary>
    class BeastBreaker_Data_VariableModifierGroupSave_PropertyBag : ContainerPropertyBag<VariableModifierGroupSave>
    {
        public BeastBreaker_Data_VariableModifierGroupSave_PropertyBag()
        {
            // Registers a bag for the list type itself so the property system can step through its
            // items; this is done before the list property is added.
            PropertyBag.RegisterList<VariableModifierGroupSave, List<AgnosticVariableModifierSave>, AgnosticVariableModifierSave>();
            AddProperty(new modifiers_Property());
        }

        class modifiers_Property : Property<VariableModifierGroupSave, List<AgnosticVariableModifierSave>>
        {
            public override string Name => "modifiers";
            public override bool IsReadOnly => false;
            public override List<AgnosticVariableModifierSave> GetValue(ref VariableModifierGroupSave container) => container.modifiers;
            public override void SetValue(ref VariableModifierGroupSave container, List<AgnosticVariableModifierSave> value) => container.modifiers = value;
        }
    }
}
