/*
 * Describes AvatarStateSave to Unity.Properties as eleven writable properties, so visitors can
 * read and write each saved avatar value by name. Five of them (weaponSlotCount, health, sparks,
 * coins, lootCores) are ResourceSave values, and five are VariableModifierGroupSave groups.
 * nettleDeck is a List<NettleCardSave>, and its list bag is registered just before that property
 * is added. Each accessor reads or assigns the matching field of a container passed by ref. This
 * bag is also what visitors use when they reach the avatar property of RunStateSave.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using Data.Nettle;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for AvatarStateSave.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_AvatarStateSave_PropertyBag : ContainerPropertyBag<AvatarStateSave>
    {
        /// <summary>
        /// Properties are added in this order, and visitors meet them in the same order. Each Name
        /// string is the key that name-based lookups and serializers use, so changing one changes
        /// how that field is found.
        /// </summary>
        public BeastBreaker_Roguelike_Prototype_AvatarStateSave_PropertyBag()
        {
            AddProperty(new weaponSlotCount_Property());
            AddProperty(new health_Property());
            AddProperty(new sparks_Property());
            AddProperty(new coins_Property());
            AddProperty(new lootCores_Property());
            // Registered just before nettleDeck is added so the card list bag exists when the
            // property is used. Bags are keyed by type, so this one covers any
            // List<NettleCardSave> inside AvatarStateSave.
            PropertyBag.RegisterList<AvatarStateSave, List<NettleCardSave>, NettleCardSave>();
            AddProperty(new nettleDeck_Property());
            AddProperty(new damageModifiers_Property());
            AddProperty(new chargeModifiers_Property());
            AddProperty(new avatarStepModifiers_Property());
            AddProperty(new projectileStepModifiers_Property());
            AddProperty(new pickupRadiusModifiers_Property());
        }

        /// <summary>
        /// Each accessor takes the container by ref. If AvatarStateSave is a struct, SetValue
        /// therefore writes into the caller's value rather than into a temporary copy.
        /// </summary>
        class weaponSlotCount_Property : Property<AvatarStateSave, ResourceSave>
        {
            public override string Name => "weaponSlotCount";
            public override bool IsReadOnly => false;
            public override ResourceSave GetValue(ref AvatarStateSave container) => container.weaponSlotCount;
            /// <summary>
            /// Replaces the whole ResourceSave at once. To change part of it, get the value, modify
            /// it, and set it back; this matters if ResourceSave is a struct.
            /// </summary>
            public override void SetValue(ref AvatarStateSave container, ResourceSave value) => container.weaponSlotCount = value;
        }

        class health_Property : Property<AvatarStateSave, ResourceSave>
        {
            public override string Name => "health";
            public override bool IsReadOnly => false;
            public override ResourceSave GetValue(ref AvatarStateSave container) => container.health;
            public override void SetValue(ref AvatarStateSave container, ResourceSave value) => container.health = value;
        }

        class sparks_Property : Property<AvatarStateSave, ResourceSave>
        {
            public override string Name => "sparks";
            public override bool IsReadOnly => false;
            public override ResourceSave GetValue(ref AvatarStateSave container) => container.sparks;
            public override void SetValue(ref AvatarStateSave container, ResourceSave value) => container.sparks = value;
        }

        class coins_Property : Property<AvatarStateSave, ResourceSave>
        {
            public override string Name => "coins";
            public override bool IsReadOnly => false;
            public override ResourceSave GetValue(ref AvatarStateSave container) => container.coins;
            public override void SetValue(ref AvatarStateSave container, ResourceSave value) => container.coins = value;
        }

        class lootCores_Property : Property<AvatarStateSave, ResourceSave>
        {
            public override string Name => "lootCores";
            public override bool IsReadOnly => false;
            public override ResourceSave GetValue(ref AvatarStateSave container) => container.lootCores;
            public override void SetValue(ref AvatarStateSave container, ResourceSave value) => container.lootCores = value;
        }

        /// <summary>
        /// Exposes the deck list itself. Visitors can walk its cards through the list bag
        /// registered in the constructor.
        /// </summary>
        class nettleDeck_Property : Property<AvatarStateSave, List<NettleCardSave>>
        {
            public override string Name => "nettleDeck";
            public override bool IsReadOnly => false;
            public override List<NettleCardSave> GetValue(ref AvatarStateSave container) => container.nettleDeck;
            /// <summary>
            /// Assigns the list reference as given, so the save and the caller then share the same
            /// list object.
            /// </summary>
            public override void SetValue(ref AvatarStateSave container, List<NettleCardSave> value) => container.nettleDeck = value;
        }

        /// <summary>
        /// damageModifiers, chargeModifiers, avatarStepModifiers, projectileStepModifiers and
        /// pickupRadiusModifiers all share the VariableModifierGroupSave type. Only their Name
        /// strings and the fields they touch tell them apart.
        /// </summary>
        class damageModifiers_Property : Property<AvatarStateSave, VariableModifierGroupSave>
        {
            public override string Name => "damageModifiers";
            public override bool IsReadOnly => false;
            public override VariableModifierGroupSave GetValue(ref AvatarStateSave container) => container.damageModifiers;
            public override void SetValue(ref AvatarStateSave container, VariableModifierGroupSave value) => container.damageModifiers = value;
        }

        class chargeModifiers_Property : Property<AvatarStateSave, VariableModifierGroupSave>
        {
            public override string Name => "chargeModifiers";
            public override bool IsReadOnly => false;
            public override VariableModifierGroupSave GetValue(ref AvatarStateSave container) => container.chargeModifiers;
            public override void SetValue(ref AvatarStateSave container, VariableModifierGroupSave value) => container.chargeModifiers = value;
        }

        class avatarStepModifiers_Property : Property<AvatarStateSave, VariableModifierGroupSave>
        {
            public override string Name => "avatarStepModifiers";
            public override bool IsReadOnly => false;
            public override VariableModifierGroupSave GetValue(ref AvatarStateSave container) => container.avatarStepModifiers;
            public override void SetValue(ref AvatarStateSave container, VariableModifierGroupSave value) => container.avatarStepModifiers = value;
        }

        class projectileStepModifiers_Property : Property<AvatarStateSave, VariableModifierGroupSave>
        {
            public override string Name => "projectileStepModifiers";
            public override bool IsReadOnly => false;
            public override VariableModifierGroupSave GetValue(ref AvatarStateSave container) => container.projectileStepModifiers;
            public override void SetValue(ref AvatarStateSave container, VariableModifierGroupSave value) => container.projectileStepModifiers = value;
        }

        /// <summary>
        /// Last of the eleven properties added in the constructor, so it is the final one a visitor
        /// reaches on AvatarStateSave.
        /// </summary>
        class pickupRadiusModifiers_Property : Property<AvatarStateSave, VariableModifierGroupSave>
        {
            public override string Name => "pickupRadiusModifiers";
            public override bool IsReadOnly => false;
            public override VariableModifierGroupSave GetValue(ref AvatarStateSave container) => container.pickupRadiusModifiers;
            public override void SetValue(ref AvatarStateSave container, VariableModifierGroupSave value) => container.pickupRadiusModifiers = value;
        }
    }
}
