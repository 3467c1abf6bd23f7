/*
 * Gives Unity.Properties a single writable string property, "definition", on EnhancementSave. This
 * bag is used for each element of the enhancements list in InventoryStateSave.
 */
using BeastBreaker.Roguelike.Prototype;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for EnhancementSave.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_EnhancementSave_PropertyBag : ContainerPropertyBag<EnhancementSave>
    {
        public BeastBreaker_Roguelike_Prototype_EnhancementSave_PropertyBag()
        {
            AddProperty(new definition_Property());
        }

        class definition_Property : Property<EnhancementSave, string>
        {
            public override string Name => "definition";
            public override bool IsReadOnly => false;
            /// <summary>
            /// Returns the stored string unchanged, including null if nothing was assigned.
            /// </summary>
            public override string GetValue(ref EnhancementSave container) => container.definition;
            public override void SetValue(ref EnhancementSave container, string value) => container.definition = value;
        }
    }
}
