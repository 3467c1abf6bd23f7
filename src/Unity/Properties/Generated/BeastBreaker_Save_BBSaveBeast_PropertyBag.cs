/*
 * Makes every field of BBSaveBeast reachable by name for Unity.Properties visitors: species,
 * level, two modifier types, strength, defense, aggro and two condition types. The constructor
 * adds the nine properties in a fixed order that visitors then follow. Both the BBSaveBattleState
 * and BBSaveExpedition bags in this document hold a BBSaveBeast, so this bag is what a visitor
 * uses when it descends into the beast inside either of them.
 */
using BeastBreaker.Data;
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveBeast.
    /// </summary>
    class BeastBreaker_Save_BBSaveBeast_PropertyBag : ContainerPropertyBag<BBSaveBeast>
    {
        /// <summary>
        /// No list registration is needed because none of the nine properties is a list.
        /// </summary>
        public BeastBreaker_Save_BBSaveBeast_PropertyBag()
        {
            // Each modifier is added just before the int that follows it, strengthModifier before
            // strength and weaknessModifier before defense, and visitors enumerate them in that
            // order.
            AddProperty(new species_Property());
            AddProperty(new level_Property());
            AddProperty(new strengthModifier_Property());
            AddProperty(new strength_Property());
            AddProperty(new weaknessModifier_Property());
            AddProperty(new defense_Property());
            AddProperty(new aggro_Property());
            AddProperty(new strengthCondition_Property());
            AddProperty(new weaknessCondition_Property());
        }

        /// <summary>
        /// species is stored as a plain string; an empty or null value passes through unchanged.
        /// </summary>
        class species_Property : Property<BBSaveBeast, string>
        {
            public override string Name => "species";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveBeast container) => container.species;
            public override void SetValue(ref BBSaveBeast container, string value) => container.species = value;
        }

        /// <summary>
        /// level, strength, defense and aggro accept any int, because none of their setters checks
        /// a range.
        /// </summary>
        class level_Property : Property<BBSaveBeast, int>
        {
            public override string Name => "level";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveBeast container) => container.level;
            public override void SetValue(ref BBSaveBeast container, int value) => container.level = value;
        }

        /// <summary>
        /// strengthModifier and weaknessModifier share the value type BeastModifier.Type but are
        /// separate fields, so a visitor sees two distinct names and can set each one
        /// independently.
        /// </summary>
        class strengthModifier_Property : Property<BBSaveBeast, BeastModifier.Type>
        {
            public override string Name => "strengthModifier";
            public override bool IsReadOnly => false;
            public override BeastModifier.Type GetValue(ref BBSaveBeast container) => container.strengthModifier;
            public override void SetValue(ref BBSaveBeast container, BeastModifier.Type value) => container.strengthModifier = value;
        }

        class strength_Property : Property<BBSaveBeast, int>
        {
            public override string Name => "strength";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveBeast container) => container.strength;
            public override void SetValue(ref BBSaveBeast container, int value) => container.strength = value;
        }

        class weaknessModifier_Property : Property<BBSaveBeast, BeastModifier.Type>
        {
            public override string Name => "weaknessModifier";
            public override bool IsReadOnly => false;
            public override BeastModifier.Type GetValue(ref BBSaveBeast container) => container.weaknessModifier;
            public override void SetValue(ref BBSaveBeast container, BeastModifier.Type value) => container.weaknessModifier = value;
        }

        class defense_Property : Property<BBSaveBeast, int>
        {
            public override string Name => "defense";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveBeast container) => container.defense;
            public override void SetValue(ref BBSaveBeast container, int value) => container.defense = value;
        }

        class aggro_Property : Property<BBSaveBeast, int>
        {
            public override string Name => "aggro";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveBeast container) => container.aggro;
            public override void SetValue(ref BBSaveBeast container, int value) => container.aggro = value;
        }

        /// <summary>
        /// strengthCondition and weaknessCondition both use BeastConditionType; each is read and
        /// written only through its own field, so setting one leaves the other unchanged.
        /// </summary>
        class strengthCondition_Property : Property<BBSaveBeast, BeastConditionType>
        {
            public override string Name => "strengthCondition";
            public override bool IsReadOnly => false;
            public override BeastConditionType GetValue(ref BBSaveBeast container) => container.strengthCondition;
            public override void SetValue(ref BBSaveBeast container, BeastConditionType value) => container.strengthCondition = value;
        }

        class weaknessCondition_Property : Property<BBSaveBeast, BeastConditionType>
        {
            public override string Name => "weaknessCondition";
            public override bool IsReadOnly => false;
            public override BeastConditionType GetValue(ref BBSaveBeast container) => container.weaknessCondition;
            /// <summary>
            /// Stores the value as given; this bag does not check it against the modifier fields.
            /// </summary>
            public override void SetValue(ref BBSaveBeast container, BeastConditionType value) => container.weaknessCondition = value;
        }
    }
}
