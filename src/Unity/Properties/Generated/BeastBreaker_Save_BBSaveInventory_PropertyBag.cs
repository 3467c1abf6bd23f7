/*
 * Publishes BBSaveInventory's three string lists, weapons, armor and snails, to Unity.Properties
 * as read-write properties visited in that order. Before each property is added, the constructor
 * registers a list bag for List<string>, so visitors can reach the strings inside each list. Each
 * nested property only reads or assigns the field on the ref container, so setting one replaces
 * the whole list object rather than its contents.
 */
using System.Collections.Generic;
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveInventory.
    /// </summary>
    class BeastBreaker_Save_BBSaveInventory_PropertyBag : ContainerPropertyBag<BBSaveInventory>
    {
        public BeastBreaker_Save_BBSaveInventory_PropertyBag()
        {
            // All three lists share the element type string, so each RegisterList call names the
            // same List<string> bag type.
            PropertyBag.RegisterList<BBSaveInventory, List<string>, string>();
            AddProperty(new weapons_Property());
            PropertyBag.RegisterList<BBSaveInventory, List<string>, string>();
            AddProperty(new armor_Property());
            PropertyBag.RegisterList<BBSaveInventory, List<string>, string>();
            AddProperty(new snails_Property());
        }

        class weapons_Property : Property<BBSaveInventory, List<string>>
        {
            public override string Name => "weapons";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveInventory container) => container.weapons;
            public override void SetValue(ref BBSaveInventory container, List<string> value) => container.weapons = value;
        }

        class armor_Property : Property<BBSaveInventory, List<string>>
        {
            public override string Name => "armor";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveInventory container) => container.armor;
            public override void SetValue(ref BBSaveInventory container, List<string> value) => container.armor = value;
        }

        class snails_Property : Property<BBSaveInventory, List<string>>
        {
            public override string Name => "snails";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveInventory container) => container.snails;
            public override void SetValue(ref BBSaveInventory container, List<string> value) => container.snails = value;
        }
    }
}
