/*
 * Exposes RelicSave to Unity.Properties as two writable properties: currentValue, a ResourceSave,
 * and definition, a string. This bag is used for each element of the relics list in
 * InventoryStateSave.
 */
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for RelicSave.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_RelicSave_PropertyBag : ContainerPropertyBag<RelicSave>
    {
        /// <summary>
        /// The order of addition gives the visit order: currentValue first, then definition.
        /// </summary>
        public BeastBreaker_Roguelike_Prototype_RelicSave_PropertyBag()
        {
            AddProperty(new currentValue_Property());
            AddProperty(new definition_Property());
        }

        class currentValue_Property : Property<RelicSave, ResourceSave>
        {
            public override string Name => "currentValue";
            public override bool IsReadOnly => false;
            public override ResourceSave GetValue(ref RelicSave container) => container.currentValue;
            /// <summary>
            /// Replaces the entire ResourceSave. To change one part, read the value, modify it, and
            /// write it back here.
            /// </summary>
            public override void SetValue(ref RelicSave container, ResourceSave value) => container.currentValue = value;
        }

        class definition_Property : Property<RelicSave, string>
        {
            public override string Name => "definition";
            public override bool IsReadOnly => false;
            public override string GetValue(ref RelicSave container) => container.definition;
            /// <summary>
            /// The string is stored unchanged, so null or empty values pass straight through this
            /// property.
            /// </summary>
            public override void SetValue(ref RelicSave container, string value) => container.definition = value;
        }
    }
}
