/*
 * Describes BBSaveProgression to Unity.Properties as eighteen read-write members: int counts and
 * levels, bool unlock flags, and lists of strings, BBSaveBiomeStatus, WeaponType,
 * BBSaveCompanionVisibility and BBSaveCompanionUsability. The constructor adds them in a fixed
 * order, which is the order visitors walk them. Every list property is preceded by a RegisterList
 * call for its exact list and element type, so visitors can enumerate the elements. Each nested
 * class only forwards GetValue and SetValue to the matching field of the ref container, with no
 * range checks or null handling.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveProgression.
    /// </summary>
    class BeastBreaker_Save_BBSaveProgression_PropertyBag : ContainerPropertyBag<BBSaveProgression>
    {
        public BeastBreaker_Save_BBSaveProgression_PropertyBag()
        {
            // Scalar members such as this int need no RegisterList call; only the list-typed
            // properties below are preceded by one.
            AddProperty(new companionSlots_Property());
            // Each registration names this container, the list type and the element type; the same
            // List<string> signature recurs before every string-list property in this constructor.
            PropertyBag.RegisterList<BBSaveProgression, List<string>, string>();
            AddProperty(new unlockedCompanions_Property());
            PropertyBag.RegisterList<BBSaveProgression, List<string>, string>();
            AddProperty(new upgradedCompanions_Property());
            // BBSaveBiomeStatus elements get their own list bag here because their element type
            // differs from the string lists around them. How a visitor reads each element then
            // depends on the bag registered for BBSaveBiomeStatus.
            PropertyBag.RegisterList<BBSaveProgression, List<BBSaveBiomeStatus>, BBSaveBiomeStatus>();
            AddProperty(new unlockedBiomes_Property());
            // WeaponType lists get a separate bag keyed on WeaponType, so visitors see the
            // elements with their declared enum-or-struct type rather than as strings.
            PropertyBag.RegisterList<BBSaveProgression, List<WeaponType>, WeaponType>();
            AddProperty(new unlockedWeaponTypes_Property());
            PropertyBag.RegisterList<BBSaveProgression, List<string>, string>();
            AddProperty(new unlockOverlaysDisplayed_Property());
            PropertyBag.RegisterList<BBSaveProgression, List<string>, string>();
            AddProperty(new completedQuests_Property());
            // The four bool flags added from here through unlockedArcane are scalars and go
            // straight into the bag with no prior registration.
            AddProperty(new unlockedRecycling_Property());
            AddProperty(new unlockedUpgrading_Property());
            AddProperty(new unlockedConditions_Property());
            AddProperty(new unlockedArcane_Property());
            // The companion visibility and usability lists use distinct record types, so each
            // needs its own RegisterList call even though the two are added back to back.
            PropertyBag.RegisterList<BBSaveProgression, List<BBSaveCompanionVisibility>, BBSaveCompanionVisibility>();
            AddProperty(new companionVisibility_Property());
            PropertyBag.RegisterList<BBSaveProgression, List<BBSaveCompanionUsability>, BBSaveCompanionUsability>();
            AddProperty(new companionUsability_Property());
            // The four home level ints and maxSparksForCrafting close the bag; as the last
            // properties added, they are the last ones a visitor reaches.
            AddProperty(new homeHearthLevel_Property());
            AddProperty(new homeCellarLevel_Property());
            AddProperty(new homeKitchenLevel_Property());
            AddProperty(new homeWorkshopLevel_Property());
            AddProperty(new maxSparksForCrafting_Property());
        }

        /// <summary>
        /// Reads and writes companionSlots without clamping, so any int, including zero or a
        /// negative value, passes through SetValue unchanged.
        /// </summary>
        class companionSlots_Property : Property<BBSaveProgression, int>
        {
            public override string Name => "companionSlots";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveProgression container) => container.companionSlots;
            public override void SetValue(ref BBSaveProgression container, int value) => container.companionSlots = value;
        }

        /// <summary>
        /// GetValue hands out the container's own list reference, so a visitor that adds to the
        /// returned list changes the save data directly. SetValue, by contrast, swaps in a
        /// different list object.
        /// </summary>
        class unlockedCompanions_Property : Property<BBSaveProgression, List<string>>
        {
            public override string Name => "unlockedCompanions";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveProgression container) => container.unlockedCompanions;
            /// <summary>
            /// SetValue stores the given reference as is, so passing null leaves unlockedCompanions
            /// null for later readers.
            /// </summary>
            public override void SetValue(ref BBSaveProgression container, List<string> value) => container.unlockedCompanions = value;
        }

        class upgradedCompanions_Property : Property<BBSaveProgression, List<string>>
        {
            public override string Name => "upgradedCompanions";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveProgression container) => container.upgradedCompanions;
            public override void SetValue(ref BBSaveProgression container, List<string> value) => container.upgradedCompanions = value;
        }

        /// <summary>
        /// The name string unlockedBiomes is the key visitors report for this member; changing it
        /// changes what any name-based reader or writer matches.
        /// </summary>
        class unlockedBiomes_Property : Property<BBSaveProgression, List<BBSaveBiomeStatus>>
        {
            public override string Name => "unlockedBiomes";
            public override bool IsReadOnly => false;
            public override List<BBSaveBiomeStatus> GetValue(ref BBSaveProgression container) => container.unlockedBiomes;
            public override void SetValue(ref BBSaveProgression container, List<BBSaveBiomeStatus> value) => container.unlockedBiomes = value;
        }

        /// <summary>
        /// Like the other list properties, a null unlockedWeaponTypes field is returned as null,
        /// because the property adds no empty-list fallback.
        /// </summary>
        class unlockedWeaponTypes_Property : Property<BBSaveProgression, List<WeaponType>>
        {
            public override string Name => "unlockedWeaponTypes";
            public override bool IsReadOnly => false;
            public override List<WeaponType> GetValue(ref BBSaveProgression container) => container.unlockedWeaponTypes;
            public override void SetValue(ref BBSaveProgression container, List<WeaponType> value) => container.unlockedWeaponTypes = value;
        }

        class unlockOverlaysDisplayed_Property : Property<BBSaveProgression, List<string>>
        {
            public override string Name => "unlockOverlaysDisplayed";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveProgression container) => container.unlockOverlaysDisplayed;
            public override void SetValue(ref BBSaveProgression container, List<string> value) => container.unlockOverlaysDisplayed = value;
        }

        class completedQuests_Property : Property<BBSaveProgression, List<string>>
        {
            public override string Name => "completedQuests";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveProgression container) => container.completedQuests;
            public override void SetValue(ref BBSaveProgression container, List<string> value) => container.completedQuests = value;
        }

        /// <summary>
        /// IsReadOnly is false for each flag, so visitors may call SetValue on it as well as
        /// GetValue.
        /// </summary>
        class unlockedRecycling_Property : Property<BBSaveProgression, bool>
        {
            public override string Name => "unlockedRecycling";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BBSaveProgression container) => container.unlockedRecycling;
            public override void SetValue(ref BBSaveProgression container, bool value) => container.unlockedRecycling = value;
        }

        class unlockedUpgrading_Property : Property<BBSaveProgression, bool>
        {
            public override string Name => "unlockedUpgrading";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BBSaveProgression container) => container.unlockedUpgrading;
            public override void SetValue(ref BBSaveProgression container, bool value) => container.unlockedUpgrading = value;
        }

        class unlockedConditions_Property : Property<BBSaveProgression, bool>
        {
            public override string Name => "unlockedConditions";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BBSaveProgression container) => container.unlockedConditions;
            public override void SetValue(ref BBSaveProgression container, bool value) => container.unlockedConditions = value;
        }

        class unlockedArcane_Property : Property<BBSaveProgression, bool>
        {
            public override string Name => "unlockedArcane";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BBSaveProgression container) => container.unlockedArcane;
            public override void SetValue(ref BBSaveProgression container, bool value) => container.unlockedArcane = value;
        }

        /// <summary>
        /// The getter and setter work on the List&lt;BBSaveCompanionVisibility&gt; field itself;
        /// the per-companion entries inside it are reached through the list bag registered in the
        /// constructor.
        /// </summary>
        class companionVisibility_Property : Property<BBSaveProgression, List<BBSaveCompanionVisibility>>
        {
            public override string Name => "companionVisibility";
            public override bool IsReadOnly => false;
            public override List<BBSaveCompanionVisibility> GetValue(ref BBSaveProgression container) => container.companionVisibility;
            public override void SetValue(ref BBSaveProgression container, List<BBSaveCompanionVisibility> value) => container.companionVisibility = value;
        }

        class companionUsability_Property : Property<BBSaveProgression, List<BBSaveCompanionUsability>>
        {
            public override string Name => "companionUsability";
            public override bool IsReadOnly => false;
            public override List<BBSaveCompanionUsability> GetValue(ref BBSaveProgression container) => container.companionUsability;
            public override void SetValue(ref BBSaveProgression container, List<BBSaveCompanionUsability> value) => container.companionUsability = value;
        }

        /// <summary>
        /// homeHearthLevel, like the other home level fields, is stored as a raw int with no lower
        /// or upper bound enforced here.
        /// </summary>
        class homeHearthLevel_Property : Property<BBSaveProgression, int>
        {
            public override string Name => "homeHearthLevel";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveProgression container) => container.homeHearthLevel;
            public override void SetValue(ref BBSaveProgression container, int value) => container.homeHearthLevel = value;
        }

        class homeCellarLevel_Property : Property<BBSaveProgression, int>
        {
            public override string Name => "homeCellarLevel";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveProgression container) => container.homeCellarLevel;
            public override void SetValue(ref BBSaveProgression container, int value) => container.homeCellarLevel = value;
        }

        class homeKitchenLevel_Property : Property<BBSaveProgression, int>
        {
            public override string Name => "homeKitchenLevel";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveProgression container) => container.homeKitchenLevel;
            public override void SetValue(ref BBSaveProgression container, int value) => container.homeKitchenLevel = value;
        }

        class homeWorkshopLevel_Property : Property<BBSaveProgression, int>
        {
            public override string Name => "homeWorkshopLevel";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveProgression container) => container.homeWorkshopLevel;
            public override void SetValue(ref BBSaveProgression container, int value) => container.homeWorkshopLevel = value;
        }

        /// <summary>
        /// maxSparksForCrafting is the final property added. Because it is an int, GetValue copies
        /// it out, so editing the returned number alone leaves the container unchanged.
        /// </summary>
        class maxSparksForCrafting_Property : Property<BBSaveProgression, int>
        {
            public override string Name => "maxSparksForCrafting";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveProgression container) => container.maxSparksForCrafting;
            public override void SetValue(ref BBSaveProgression container, int value) => container.maxSparksForCrafting = value;
        }
    }
}
