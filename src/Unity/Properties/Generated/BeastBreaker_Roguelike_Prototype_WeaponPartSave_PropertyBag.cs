/*
 * Exposes WeaponPartSave to Unity.Properties as three writable properties: isUpgraded, durability
 * and definition. Visitors use it for each element of the equippedWeapons and sideWeapons lists in
 * InventoryStateSave. Its property names, types and order match the SwordPartSave bag.
 */
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for WeaponPartSave.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_WeaponPartSave_PropertyBag : ContainerPropertyBag<WeaponPartSave>
    {
        /// <summary>
        /// Visit order is isUpgraded, durability, definition. Each Name is the key used when these
        /// fields are looked up by name.
        /// </summary>
        public BeastBreaker_Roguelike_Prototype_WeaponPartSave_PropertyBag()
        {
            AddProperty(new isUpgraded_Property());
            AddProperty(new durability_Property());
            AddProperty(new definition_Property());
        }

        class isUpgraded_Property : Property<WeaponPartSave, bool>
        {
            public override string Name => "isUpgraded";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref WeaponPartSave container) => container.isUpgraded;
            /// <summary>
            /// Sets only this part's flag. Other entries in the same weapon list keep their own
            /// values.
            /// </summary>
            public override void SetValue(ref WeaponPartSave container, bool value) => container.isUpgraded = value;
        }

        class durability_Property : Property<WeaponPartSave, ResourceSave>
        {
            public override string Name => "durability";
            public override bool IsReadOnly => false;
            public override ResourceSave GetValue(ref WeaponPartSave container) => container.durability;
            /// <summary>
            /// Assigns the ResourceSave as a whole, so every part of durability is replaced at
            /// once.
            /// </summary>
            public override void SetValue(ref WeaponPartSave container, ResourceSave value) => container.durability = value;
        }

        class definition_Property : Property<WeaponPartSave, string>
        {
            public override string Name => "definition";
            public override bool IsReadOnly => false;
            public override string GetValue(ref WeaponPartSave container) => container.definition;
            /// <summary>
            /// No check is made on the string, so any value, null included, is stored as given.
            /// </summary>
            public override void SetValue(ref WeaponPartSave container, string value) => container.definition = value;
        }
    }
}
