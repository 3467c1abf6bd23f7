/*
 * Exposes BBSaveEquippedWeapon's weapon string and int index to Unity.Properties visitors by name;
 * the avatar bag in this document registers a list of these records, so a visitor can reach them
 * as equippedWeapons elements.
 */
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveEquippedWeapon.
    /// </summary>
    class BeastBreaker_Save_BBSaveEquippedWeapon_PropertyBag : ContainerPropertyBag<BBSaveEquippedWeapon>
    {
        public BeastBreaker_Save_BBSaveEquippedWeapon_PropertyBag()
        {
            AddProperty(new weapon_Property());
            AddProperty(new index_Property());
        }

        class weapon_Property : Property<BBSaveEquippedWeapon, string>
        {
            public override string Name => "weapon";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveEquippedWeapon container) => container.weapon;
            public override void SetValue(ref BBSaveEquippedWeapon container, string value) => container.weapon = value;
        }

        /// <summary>
        /// index accepts any int; nothing in this bag checks it against the number of equipped
        /// weapons or rejects duplicates.
        /// </summary>
        class index_Property : Property<BBSaveEquippedWeapon, int>
        {
            public override string Name => "index";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveEquippedWeapon container) => container.index;
            public override void SetValue(ref BBSaveEquippedWeapon container, int value) => container.index = value;
        }
    }
}
