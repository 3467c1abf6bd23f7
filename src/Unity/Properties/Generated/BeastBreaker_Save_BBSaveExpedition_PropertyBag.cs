/*
 * Exposes the eight fields of BBSaveExpedition to Unity.Properties visitors as named, writable
 * properties: quest, biome, clues found, three text fields, the beast and a pin index. The
 * constructor adds them in a fixed order that visitors follow. The beast field holds a
 * BBSaveBeast, whose bag appears in this document, so a visitor can go on from an expedition into
 * the beast's fields.
 */
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveExpedition.
    /// </summary>
    class BeastBreaker_Save_BBSaveExpedition_PropertyBag : ContainerPropertyBag<BBSaveExpedition>
    {
        /// <summary>
        /// There are no list properties, so no list registration is needed; only the order of these
        /// calls affects what visitors see.
        /// </summary>
        public BeastBreaker_Save_BBSaveExpedition_PropertyBag()
        {
            AddProperty(new quest_Property());
            AddProperty(new biome_Property());
            AddProperty(new cluesFound_Property());
            AddProperty(new locationName_Property());
            AddProperty(new description_Property());
            AddProperty(new displayName_Property());
            // beast is handled as one whole BBSaveBeast value here, and its single fields are
            // reached through the BBSaveBeast bag.
            AddProperty(new beast_Property());
            AddProperty(new pinIndex_Property());
        }

        class quest_Property : Property<BBSaveExpedition, string>
        {
            public override string Name => "quest";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveExpedition container) => container.quest;
            public override void SetValue(ref BBSaveExpedition container, string value) => container.quest = value;
        }

        class biome_Property : Property<BBSaveExpedition, string>
        {
            public override string Name => "biome";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveExpedition container) => container.biome;
            public override void SetValue(ref BBSaveExpedition container, string value) => container.biome = value;
        }

        /// <summary>
        /// cluesFound accepts any int, including negatives, because SetValue stores it unchecked.
        /// </summary>
        class cluesFound_Property : Property<BBSaveExpedition, int>
        {
            public override string Name => "cluesFound";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveExpedition container) => container.cluesFound;
            public override void SetValue(ref BBSaveExpedition container, int value) => container.cluesFound = value;
        }

        class locationName_Property : Property<BBSaveExpedition, string>
        {
            public override string Name => "locationName";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveExpedition container) => container.locationName;
            public override void SetValue(ref BBSaveExpedition container, string value) => container.locationName = value;
        }

        /// <summary>
        /// locationName, description and displayName are separate strings, so setting one leaves
        /// the other two unchanged.
        /// </summary>
        class description_Property : Property<BBSaveExpedition, string>
        {
            public override string Name => "description";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveExpedition container) => container.description;
            public override void SetValue(ref BBSaveExpedition container, string value) => container.description = value;
        }

        class displayName_Property : Property<BBSaveExpedition, string>
        {
            public override string Name => "displayName";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveExpedition container) => container.displayName;
            public override void SetValue(ref BBSaveExpedition container, string value) => container.displayName = value;
        }

        class beast_Property : Property<BBSaveExpedition, BBSaveBeast>
        {
            public override string Name => "beast";
            public override bool IsReadOnly => false;
            public override BBSaveBeast GetValue(ref BBSaveExpedition container) => container.beast;
            public override void SetValue(ref BBSaveExpedition container, BBSaveBeast value) => container.beast = value;
        }

        /// <summary>
        /// pinIndex is added last, so visitors reach it after every other expedition field, and
        /// like cluesFound it has no range check.
        /// </summary>
        class pinIndex_Property : Property<BBSaveExpedition, int>
        {
            public override string Name => "pinIndex";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveExpedition container) => container.pinIndex;
            public override void SetValue(ref BBSaveExpedition container, int value) => container.pinIndex = value;
        }
    }
}
