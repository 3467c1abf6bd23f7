/*
 * Lets Unity.Properties visitors read and write BBSaveAvatar by name: renown numbers, two flags,
 * the selected weapon type, equipped weapons, armor and snails, and four more lists of strings.
 * The constructor builds the bag in a fixed order and registers a list bag just before each
 * list-typed property, so visitors can walk list elements as well as the lists. Each nested class
 * is a thin accessor that maps one Name string to one field, with no validation or conversion in
 * either direction.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveAvatar.
    /// </summary>
    class BeastBreaker_Save_BBSaveAvatar_PropertyBag : ContainerPropertyBag<BBSaveAvatar>
    {
        /// <summary>
        /// The order of the AddProperty calls is the order visitors enumerate, so moving a line
        /// changes the order in which avatar fields appear in anything a visitor produces.
        /// </summary>
        public BeastBreaker_Save_BBSaveAvatar_PropertyBag()
        {
            AddProperty(new renownLevel_Property());
            AddProperty(new renownExp_Property());
            // Each string-list property below is preceded by its own List<string> registration
            // with identical type arguments, keeping every AddProperty paired with the
            // registration for its list type.
            PropertyBag.RegisterList<BBSaveAvatar, List<string>, string>();
            AddProperty(new selectedCompanions_Property());
            AddProperty(new isNewGamePlus_Property());
            AddProperty(new hasCompletedRandomExpedition_Property());
            AddProperty(new selectedWeaponType_Property());
            // equippedWeapons is the only list here whose elements are not strings, so it gets a
            // BBSaveEquippedWeapon registration; that element type has its own bag in this
            // document, exposing weapon and index.
            PropertyBag.RegisterList<BBSaveAvatar, List<BBSaveEquippedWeapon>, BBSaveEquippedWeapon>();
            AddProperty(new equippedWeapons_Property());
            // equippedArmor is a single string, not a list, so no registration comes before it.
            AddProperty(new equippedArmor_Property());
            PropertyBag.RegisterList<BBSaveAvatar, List<string>, string>();
            AddProperty(new equippedSnails_Property());
            PropertyBag.RegisterList<BBSaveAvatar, List<string>, string>();
            AddProperty(new upgradedEquipment_Property());
            PropertyBag.RegisterList<BBSaveAvatar, List<string>, string>();
            AddProperty(new rewardedEquipment_Property());
            PropertyBag.RegisterList<BBSaveAvatar, List<string>, string>();
            AddProperty(new completedWeapons_Property());
        }

        /// <summary>
        /// SetValue stores any int, negatives included, because no range is enforced on renownLevel
        /// or renownExp here.
        /// </summary>
        class renownLevel_Property : Property<BBSaveAvatar, int>
        {
            public override string Name => "renownLevel";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveAvatar container) => container.renownLevel;
            public override void SetValue(ref BBSaveAvatar container, int value) => container.renownLevel = value;
        }

        class renownExp_Property : Property<BBSaveAvatar, int>
        {
            public override string Name => "renownExp";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveAvatar container) => container.renownExp;
            public override void SetValue(ref BBSaveAvatar container, int value) => container.renownExp = value;
        }

        class selectedCompanions_Property : Property<BBSaveAvatar, List<string>>
        {
            public override string Name => "selectedCompanions";
            public override bool IsReadOnly => false;
            /// <summary>
            /// Returns the list object held by the avatar, so adding or removing companions through
            /// it changes the saved avatar.
            /// </summary>
            public override List<string> GetValue(ref BBSaveAvatar container) => container.selectedCompanions;
            public override void SetValue(ref BBSaveAvatar container, List<string> value) => container.selectedCompanions = value;
        }

        class isNewGamePlus_Property : Property<BBSaveAvatar, bool>
        {
            public override string Name => "isNewGamePlus";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BBSaveAvatar container) => container.isNewGamePlus;
            public override void SetValue(ref BBSaveAvatar container, bool value) => container.isNewGamePlus = value;
        }

        class hasCompletedRandomExpedition_Property : Property<BBSaveAvatar, bool>
        {
            public override string Name => "hasCompletedRandomExpedition";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BBSaveAvatar container) => container.hasCompletedRandomExpedition;
            public override void SetValue(ref BBSaveAvatar container, bool value) => container.hasCompletedRandomExpedition = value;
        }

        /// <summary>
        /// The WeaponType value passes through unchanged; this bag does not check that it is one
        /// the game recognises.
        /// </summary>
        class selectedWeaponType_Property : Property<BBSaveAvatar, WeaponType>
        {
            public override string Name => "selectedWeaponType";
            public override bool IsReadOnly => false;
            public override WeaponType GetValue(ref BBSaveAvatar container) => container.selectedWeaponType;
            public override void SetValue(ref BBSaveAvatar container, WeaponType value) => container.selectedWeaponType = value;
        }

        class equippedWeapons_Property : Property<BBSaveAvatar, List<BBSaveEquippedWeapon>>
        {
            public override string Name => "equippedWeapons";
            public override bool IsReadOnly => false;
            public override List<BBSaveEquippedWeapon> GetValue(ref BBSaveAvatar container) => container.equippedWeapons;
            public override void SetValue(ref BBSaveAvatar container, List<BBSaveEquippedWeapon> value) => container.equippedWeapons = value;
        }

        class equippedArmor_Property : Property<BBSaveAvatar, string>
        {
            public override string Name => "equippedArmor";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveAvatar container) => container.equippedArmor;
            /// <summary>
            /// A null string is stored as given, because neither accessor checks its argument.
            /// </summary>
            public override void SetValue(ref BBSaveAvatar container, string value) => container.equippedArmor = value;
        }

        class equippedSnails_Property : Property<BBSaveAvatar, List<string>>
        {
            public override string Name => "equippedSnails";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveAvatar container) => container.equippedSnails;
            public override void SetValue(ref BBSaveAvatar container, List<string> value) => container.equippedSnails = value;
        }

        class upgradedEquipment_Property : Property<BBSaveAvatar, List<string>>
        {
            public override string Name => "upgradedEquipment";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveAvatar container) => container.upgradedEquipment;
            public override void SetValue(ref BBSaveAvatar container, List<string> value) => container.upgradedEquipment = value;
        }

        class rewardedEquipment_Property : Property<BBSaveAvatar, List<string>>
        {
            public override string Name => "rewardedEquipment";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveAvatar container) => container.rewardedEquipment;
            public override void SetValue(ref BBSaveAvatar container, List<string> value) => container.rewardedEquipment = value;
        }

        class completedWeapons_Property : Property<BBSaveAvatar, List<string>>
        {
            public override string Name => "completedWeapons";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveAvatar container) => container.completedWeapons;
            /// <summary>
            /// completedWeapons is the last property added, so visitors reach it after every other
            /// avatar field.
            /// </summary>
            public override void SetValue(ref BBSaveAvatar container, List<string> value) => container.completedWeapons = value;
        }
    }
}
