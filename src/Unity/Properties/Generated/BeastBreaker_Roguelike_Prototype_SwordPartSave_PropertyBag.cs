/*
 * Exposes SwordPartSave to Unity.Properties as three writable properties: isUpgraded, a bool;
 * durability, a ResourceSave; and definition, a string. It has the same names, types and order as
 * the WeaponPartSave bag, so the same property paths apply to both.
 */
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for SwordPartSave.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_SwordPartSave_PropertyBag : ContainerPropertyBag<SwordPartSave>
    {
        /// <summary>
        /// isUpgraded is added first, then durability, then definition, and visitors meet them in
        /// that order.
        /// </summary>
        public BeastBreaker_Roguelike_Prototype_SwordPartSave_PropertyBag()
        {
            AddProperty(new isUpgraded_Property());
            AddProperty(new durability_Property());
            AddProperty(new definition_Property());
        }

        /// <summary>
        /// A plain bool. The read returns a copy, and the flag changes only when SetValue is
        /// called.
        /// </summary>
        class isUpgraded_Property : Property<SwordPartSave, bool>
        {
            public override string Name => "isUpgraded";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref SwordPartSave container) => container.isUpgraded;
            public override void SetValue(ref SwordPartSave container, bool value) => container.isUpgraded = value;
        }

        class durability_Property : Property<SwordPartSave, ResourceSave>
        {
            public override string Name => "durability";
            public override bool IsReadOnly => false;
            public override ResourceSave GetValue(ref SwordPartSave container) => container.durability;
            /// <summary>
            /// Replaces the whole ResourceSave. Partial changes need a read, an edit and a write
            /// back through this setter.
            /// </summary>
            public override void SetValue(ref SwordPartSave container, ResourceSave value) => container.durability = value;
        }

        class definition_Property : Property<SwordPartSave, string>
        {
            public override string Name => "definition";
            public override bool IsReadOnly => false;
            public override string GetValue(ref SwordPartSave container) => container.definition;
            /// <summary>
            /// The definition string is stored unchanged, including null or empty values.
            /// </summary>
            public override void SetValue(ref SwordPartSave container, string value) => container.definition = value;
        }
    }
}
