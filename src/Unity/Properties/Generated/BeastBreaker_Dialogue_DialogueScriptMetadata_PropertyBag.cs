/*
 * Lets Unity.Properties visitors read and write the five fields that describe a dialogue script:
 * its id, its trigger, its conditions, its background, and a reference to its dialogue data. Each
 * property maps one name to one public field. Through the nested bags, a visitor can reach each
 * DialogueCondition's type, id and intValue. Through dialogueData, it reaches the asset GUID held
 * by the reference rather than the dialogue data that GUID points to.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Dialogue;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for DialogueScriptMetadata.
    /// </summary>
    class BeastBreaker_Dialogue_DialogueScriptMetadata_PropertyBag : ContainerPropertyBag<DialogueScriptMetadata>
    {
        /// <summary>
        /// The order of adding sets the visit order: id, trigger, conditions, background,
        /// dialogueData.
        /// </summary>
        public BeastBreaker_Dialogue_DialogueScriptMetadata_PropertyBag()
        {
            AddProperty(new id_Property());
            AddProperty(new trigger_Property());
            AddProperty(new conditions_Property());
            AddProperty(new background_Property());
            AddProperty(new dialogueData_Property());
        }

        class id_Property : Property<DialogueScriptMetadata, string>
        {
            public override string Name => "id";
            public override bool IsReadOnly => false;
            public override string GetValue(ref DialogueScriptMetadata container) => container.id;
            public override void SetValue(ref DialogueScriptMetadata container, string value) => container.id = value;
        }

        /// <summary>
        /// trigger is a DialogueScriptTrigger enum value, stored and returned as is.
        /// </summary>
        class trigger_Property : Property<DialogueScriptMetadata, DialogueScriptTrigger>
        {
            public override string Name => "trigger";
            public override bool IsReadOnly => false;
            public override DialogueScriptTrigger GetValue(ref DialogueScriptMetadata container) => container.trigger;
            public override void SetValue(ref DialogueScriptMetadata container, DialogueScriptTrigger value) => container.trigger = value;
        }

        /// <summary>
        /// Has the same DialogueCondition[] shape as in DialogueGameStateEvent, so both reach their
        /// conditions through the same DialogueCondition bag.
        /// </summary>
        class conditions_Property : Property<DialogueScriptMetadata, DialogueCondition[]>
        {
            public override string Name => "conditions";
            public override bool IsReadOnly => false;
            public override DialogueCondition[] GetValue(ref DialogueScriptMetadata container) => container.conditions;
            public override void SetValue(ref DialogueScriptMetadata container, DialogueCondition[] value) => container.conditions = value;
        }

        class background_Property : Property<DialogueScriptMetadata, DialogueBackground>
        {
            public override string Name => "background";
            public override bool IsReadOnly => false;
            public override DialogueBackground GetValue(ref DialogueScriptMetadata container) => container.background;
            public override void SetValue(ref DialogueScriptMetadata container, DialogueBackground value) => container.background = value;
        }

        /// <summary>
        /// The value is the reference object. Its bag exposes only the private m_AssetGUID field,
        /// so setting a new GUID there changes which dialogue data asset is named.
        /// </summary>
        class dialogueData_Property : Property<DialogueScriptMetadata, AssetReferenceDialogueData>
        {
            public override string Name => "dialogueData";
            public override bool IsReadOnly => false;
            public override AssetReferenceDialogueData GetValue(ref DialogueScriptMetadata container) => container.dialogueData;
            public override void SetValue(ref DialogueScriptMetadata container, AssetReferenceDialogueData value) => container.dialogueData = value;
        }
    }
}
