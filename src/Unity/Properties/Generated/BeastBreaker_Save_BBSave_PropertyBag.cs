/*
 * Describes BBSave to Unity.Properties as nine read-write sections: metadata, game state, avatar,
 * world, progression, dialogue, inventory, materials and history. Each nested property forwards to
 * one field of the ref container, and visitors go through them in the order the constructor adds
 * them. Sections with bags of their own, such as BBSaveGameState, BBSaveWorld, BBSaveProgression,
 * BBSaveInventory, BBSaveMaterials and BBSaveHistory, are walked field by field through those bags
 * when a visitor descends. No RegisterList call appears here because none of the nine sections is
 * a list.
 */
using BeastBreaker.Save;
using Galnefen.SaveSystem;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSave.
    /// </summary>
    class BeastBreaker_Save_BBSave_PropertyBag : ContainerPropertyBag<BBSave>
    {
        public BeastBreaker_Save_BBSave_PropertyBag()
        {
            // metadata is added first, so visitors reach it before any of the game sections.
            AddProperty(new metadata_Property());
            AddProperty(new state_Property());
            AddProperty(new avatar_Property());
            AddProperty(new world_Property());
            AddProperty(new progression_Property());
            AddProperty(new dialogue_Property());
            AddProperty(new inventory_Property());
            AddProperty(new materials_Property());
            AddProperty(new history_Property());
        }

        class metadata_Property : Property<BBSave, VoSaveMetadata>
        {
            public override string Name => "metadata";
            public override bool IsReadOnly => false;
            public override VoSaveMetadata GetValue(ref BBSave container) => container.metadata;
            /// <summary>
            /// SetValue replaces the whole VoSaveMetadata value. If that type is a struct, GetValue
            /// hands back a copy, so edits to it only stick after a SetValue.
            /// </summary>
            public override void SetValue(ref BBSave container, VoSaveMetadata value) => container.metadata = value;
        }

        class state_Property : Property<BBSave, BBSaveGameState>
        {
            public override string Name => "state";
            public override bool IsReadOnly => false;
            /// <summary>
            /// state holds BBSaveGameState, whose own bag exposes scene and battleState beneath
            /// this property.
            /// </summary>
            public override BBSaveGameState GetValue(ref BBSave container) => container.state;
            public override void SetValue(ref BBSave container, BBSaveGameState value) => container.state = value;
        }

        class avatar_Property : Property<BBSave, BBSaveAvatar>
        {
            public override string Name => "avatar";
            public override bool IsReadOnly => false;
            public override BBSaveAvatar GetValue(ref BBSave container) => container.avatar;
            public override void SetValue(ref BBSave container, BBSaveAvatar value) => container.avatar = value;
        }

        class world_Property : Property<BBSave, BBSaveWorld>
        {
            public override string Name => "world";
            public override bool IsReadOnly => false;
            /// <summary>
            /// world leads to BBSaveWorld and its expeditions list, which that container's bag
            /// registers itself.
            /// </summary>
            public override BBSaveWorld GetValue(ref BBSave container) => container.world;
            public override void SetValue(ref BBSave container, BBSaveWorld value) => container.world = value;
        }

        class progression_Property : Property<BBSave, BBSaveProgression>
        {
            public override string Name => "progression";
            public override bool IsReadOnly => false;
            public override BBSaveProgression GetValue(ref BBSave container) => container.progression;
            public override void SetValue(ref BBSave container, BBSaveProgression value) => container.progression = value;
        }

        class dialogue_Property : Property<BBSave, BBSaveDialogue>
        {
            public override string Name => "dialogue";
            public override bool IsReadOnly => false;
            public override BBSaveDialogue GetValue(ref BBSave container) => container.dialogue;
            public override void SetValue(ref BBSave container, BBSaveDialogue value) => container.dialogue = value;
        }

        class inventory_Property : Property<BBSave, BBSaveInventory>
        {
            public override string Name => "inventory";
            public override bool IsReadOnly => false;
            /// <summary>
            /// inventory, materials and history each point to containers whose list members get
            /// their RegisterList calls in their own bags, not here.
            /// </summary>
            public override BBSaveInventory GetValue(ref BBSave container) => container.inventory;
            public override void SetValue(ref BBSave container, BBSaveInventory value) => container.inventory = value;
        }

        class materials_Property : Property<BBSave, BBSaveMaterials>
        {
            public override string Name => "materials";
            public override bool IsReadOnly => false;
            public override BBSaveMaterials GetValue(ref BBSave container) => container.materials;
            public override void SetValue(ref BBSave container, BBSaveMaterials value) => container.materials = value;
        }

        class history_Property : Property<BBSave, BBSaveHistory>
        {
            public override string Name => "history";
            public override bool IsReadOnly => false;
            /// <summary>
            /// history is the last property added, so it is the final section a visitor reaches.
            /// </summary>
            public override BBSaveHistory GetValue(ref BBSave container) => container.history;
            public override void SetValue(ref BBSave container, BBSaveHistory value) => container.history = value;
        }
    }
}
