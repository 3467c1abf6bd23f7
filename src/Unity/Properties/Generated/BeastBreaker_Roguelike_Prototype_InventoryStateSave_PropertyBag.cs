/*
 * Describes InventoryStateSave to Unity.Properties as five writable list properties:
 * equippedWeapons, sideWeapons, consumables, relics and enhancements. Before each property is
 * added, the constructor registers a list bag for that list's type, so visitors can walk into
 * every element. Those elements use the WeaponPartSave, ConsumableSave, RelicSave and
 * EnhancementSave bags. This bag is reached through the inventory property of RunStateSave.
 */
using System.Collections.Generic;
using BeastBreaker.Roguelike.Prototype;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for InventoryStateSave.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_InventoryStateSave_PropertyBag : ContainerPropertyBag<InventoryStateSave>
    {
        /// <summary>
        /// Each RegisterList call comes right before the property whose list type it covers.
        /// Keeping that pairing means every list can be enumerated once its property is added.
        /// </summary>
        public BeastBreaker_Roguelike_Prototype_InventoryStateSave_PropertyBag()
        {
            // Bags are looked up by type, so the List<WeaponPartSave> bag serves both
            // equippedWeapons and sideWeapons. Their elements are visited through the
            // WeaponPartSave bag.
            PropertyBag.RegisterList<InventoryStateSave, List<WeaponPartSave>, WeaponPartSave>();
            AddProperty(new equippedWeapons_Property());
            PropertyBag.RegisterList<InventoryStateSave, List<WeaponPartSave>, WeaponPartSave>();
            AddProperty(new sideWeapons_Property());
            PropertyBag.RegisterList<InventoryStateSave, List<ConsumableSave>, ConsumableSave>();
            AddProperty(new consumables_Property());
            PropertyBag.RegisterList<InventoryStateSave, List<RelicSave>, RelicSave>();
            AddProperty(new relics_Property());
            PropertyBag.RegisterList<InventoryStateSave, List<EnhancementSave>, EnhancementSave>();
            AddProperty(new enhancements_Property());
        }

        /// <summary>
        /// Exposes the stored list reference. Items added to or removed from it through a visitor
        /// change the inventory itself.
        /// </summary>
        class equippedWeapons_Property : Property<InventoryStateSave, List<WeaponPartSave>>
        {
            public override string Name => "equippedWeapons";
            public override bool IsReadOnly => false;
            public override List<WeaponPartSave> GetValue(ref InventoryStateSave container) => container.equippedWeapons;
            public override void SetValue(ref InventoryStateSave container, List<WeaponPartSave> value) => container.equippedWeapons = value;
        }

        /// <summary>
        /// Declared with the same list type as equippedWeapons; only the Name and the field it
        /// reads set the two apart.
        /// </summary>
        class sideWeapons_Property : Property<InventoryStateSave, List<WeaponPartSave>>
        {
            public override string Name => "sideWeapons";
            public override bool IsReadOnly => false;
            public override List<WeaponPartSave> GetValue(ref InventoryStateSave container) => container.sideWeapons;
            public override void SetValue(ref InventoryStateSave container, List<WeaponPartSave> value) => container.sideWeapons = value;
        }

        /// <summary>
        /// Consumables are visited item by item through the List&lt;ConsumableSave&gt; bag
        /// registered just before this property.
        /// </summary>
        class consumables_Property : Property<InventoryStateSave, List<ConsumableSave>>
        {
            public override string Name => "consumables";
            public override bool IsReadOnly => false;
            public override List<ConsumableSave> GetValue(ref InventoryStateSave container) => container.consumables;
            public override void SetValue(ref InventoryStateSave container, List<ConsumableSave> value) => container.consumables = value;
        }

        /// <summary>
        /// Its elements are RelicSave values, which have their own bag exposing currentValue and
        /// definition.
        /// </summary>
        class relics_Property : Property<InventoryStateSave, List<RelicSave>>
        {
            public override string Name => "relics";
            public override bool IsReadOnly => false;
            public override List<RelicSave> GetValue(ref InventoryStateSave container) => container.relics;
            public override void SetValue(ref InventoryStateSave container, List<RelicSave> value) => container.relics = value;
        }

        /// <summary>
        /// Its elements are EnhancementSave values, each of which exposes only its definition
        /// string.
        /// </summary>
        class enhancements_Property : Property<InventoryStateSave, List<EnhancementSave>>
        {
            public override string Name => "enhancements";
            public override bool IsReadOnly => false;
            public override List<EnhancementSave> GetValue(ref InventoryStateSave container) => container.enhancements;
            /// <summary>
            /// Stores the given reference as is. A null list is not replaced with an empty one
            /// here.
            /// </summary>
            public override void SetValue(ref InventoryStateSave container, List<EnhancementSave> value) => container.enhancements = value;
        }
    }
}
