/*
 * Describes the fields of several save containers to the Unity Properties system so its visitors
 * can get and set them by direct field access. Each container has a ContainerPropertyBag subclass
 * whose constructor adds one nested Property object per field, and each Property reads or writes
 * that one field through a ref to the container. PropertyBagRegistry.Initialize builds every bag
 * and hands it to PropertyBag.Register once, before the first scene loads. After that, property
 * lookups for these container types resolve to the bags built here.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Bound to the closed type DeckSave&lt;float&gt;, so a DeckSave with any other type argument
    /// is not covered by this bag.
    /// </summary>
    class BeastBreaker_DeckSave_1_System_Single__PropertyBag : ContainerPropertyBag<BeastBreaker.DeckSave<float>>
    {
        /// <summary>
        /// Adds four properties in the order items, deck, randomness, index, which is the order
        /// visitors meet them in.
        /// </summary>
        public BeastBreaker_DeckSave_1_System_Single__PropertyBag() 
        {
            // Registers List<float> as a list inside DeckSave<float> so visitors can step into the
            // float elements of items; it runs before the list property is added.
            PropertyBag.RegisterList<BeastBreaker.DeckSave<float>, System.Collections.Generic.List<float>, float>();
            AddProperty(new items_Property());
            // Repeats the same list registration ahead of deck, which has the same List<float>
            // type as items.
            PropertyBag.RegisterList<BeastBreaker.DeckSave<float>, System.Collections.Generic.List<float>, float>();
            AddProperty(new deck_Property());
            AddProperty(new randomness_Property());
            AddProperty(new index_Property());
        }

        /// <summary>
        /// Exposes the items list as a read-write property of DeckSave&lt;float&gt;.
        /// </summary>
        class items_Property : Property<BeastBreaker.DeckSave<float>, System.Collections.Generic.List<float>>
        {
            public override string Name { get { return "items"; } }
            /// <summary>
            /// Returning false lets visitors call SetValue and replace the whole list, not only its
            /// contents.
            /// </summary>
            public override bool IsReadOnly { get { return false; } }

            /// <summary>
            /// Hands back the stored list reference, not a copy, so changes made to the returned
            /// list show up in the container.
            /// </summary>
            public override System.Collections.Generic.List<float> GetValue(ref BeastBreaker.DeckSave<float> container)  => container.items;
            /// <summary>
            /// The ref parameter lets SetValue write into the caller's container even when the
            /// container is a value type, rather than into a copy.
            /// </summary>
            public override void SetValue(ref BeastBreaker.DeckSave<float> container, System.Collections.Generic.List<float> value) => container.items = value;
        }

        /// <summary>
        /// Exposes the deck list the same way as items; neither accessor checks for null, so a null
        /// list passes through unchanged.
        /// </summary>
        class deck_Property : Property<BeastBreaker.DeckSave<float>, System.Collections.Generic.List<float>>
        {
            public override string Name { get { return "deck"; } }
            public override bool IsReadOnly { get { return false; } }

            public override System.Collections.Generic.List<float> GetValue(ref BeastBreaker.DeckSave<float> container)  => container.deck;
            public override void SetValue(ref BeastBreaker.DeckSave<float> container, System.Collections.Generic.List<float> value) => container.deck = value;
        }

        /// <summary>
        /// Exposes randomness as an int; no range is enforced, so any int, negative values
        /// included, is stored as given.
        /// </summary>
        class randomness_Property : Property<BeastBreaker.DeckSave<float>, int>
        {
            public override string Name { get { return "randomness"; } }
            public override bool IsReadOnly { get { return false; } }

            public override int GetValue(ref BeastBreaker.DeckSave<float> container)  => container.randomness;
            public override void SetValue(ref BeastBreaker.DeckSave<float> container, int value) => container.randomness = value;
        }

        /// <summary>
        /// Exposes index with the same unchecked get and set; nothing here ties its value to the
        /// length of deck or items.
        /// </summary>
        class index_Property : Property<BeastBreaker.DeckSave<float>, int>
        {
            public override string Name { get { return "index"; } }
            public override bool IsReadOnly { get { return false; } }

            public override int GetValue(ref BeastBreaker.DeckSave<float> container)  => container.index;
            public override void SetValue(ref BeastBreaker.DeckSave<float> container, int value) => container.index = value;
        }
    }

    /// <summary>
    /// Bag for RoguelikePrototypeSave, covering scene, metaState, runState, narrativeState and
    /// metadata.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_RoguelikePrototypeSave_PropertyBag : ContainerPropertyBag<BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave>
    {
        /// <summary>
        /// Properties are added in field order scene, metaState, runState, narrativeState,
        /// metadata, and visitors meet them in that order.
        /// </summary>
        public BeastBreaker_Roguelike_Prototype_RoguelikePrototypeSave_PropertyBag() 
        {
            AddProperty(new scene_Property());
            AddProperty(new metaState_Property());
            AddProperty(new runState_Property());
            AddProperty(new narrativeState_Property());
            AddProperty(new metadata_Property());
        }

        /// <summary>
        /// Exposes scene as a BeastBreaker.Data.SceneID value with no conversion in either
        /// direction.
        /// </summary>
        class scene_Property : Property<BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave, BeastBreaker.Data.SceneID>
        {
            public override string Name { get { return "scene"; } }
            public override bool IsReadOnly { get { return false; } }

            public override BeastBreaker.Data.SceneID GetValue(ref BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave container)  => container.scene;
            public override void SetValue(ref BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave container, BeastBreaker.Data.SceneID value) => container.scene = value;
        }

        /// <summary>
        /// metaState, runState and narrativeState each hold a nested save object; to step into
        /// them, visitors rely on the MetaStateSave, RunStateSave and NarrativeStateSave bags that
        /// Initialize also registers.
        /// </summary>
        class metaState_Property : Property<BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave, BeastBreaker.Roguelike.Prototype.MetaStateSave>
        {
            public override string Name { get { return "metaState"; } }
            public override bool IsReadOnly { get { return false; } }

            public override BeastBreaker.Roguelike.Prototype.MetaStateSave GetValue(ref BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave container)  => container.metaState;
            public override void SetValue(ref BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave container, BeastBreaker.Roguelike.Prototype.MetaStateSave value) => container.metaState = value;
        }

        class runState_Property : Property<BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave, BeastBreaker.Roguelike.Prototype.RunStateSave>
        {
            public override string Name { get { return "runState"; } }
            public override bool IsReadOnly { get { return false; } }

            public override BeastBreaker.Roguelike.Prototype.RunStateSave GetValue(ref BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave container)  => container.runState;
            public override void SetValue(ref BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave container, BeastBreaker.Roguelike.Prototype.RunStateSave value) => container.runState = value;
        }

        class narrativeState_Property : Property<BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave, BeastBreaker.Roguelike.Prototype.NarrativeStateSave>
        {
            public override string Name { get { return "narrativeState"; } }
            public override bool IsReadOnly { get { return false; } }

            public override BeastBreaker.Roguelike.Prototype.NarrativeStateSave GetValue(ref BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave container)  => container.narrativeState;
            public override void SetValue(ref BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave container, BeastBreaker.Roguelike.Prototype.NarrativeStateSave value) => container.narrativeState = value;
        }

        /// <summary>
        /// Exposes metadata as a VoSaveMetadata, whose own bag Initialize registers as
        /// Galnefen_SaveSystem_VoSaveMetadata_PropertyBag.
        /// </summary>
        class metadata_Property : Property<BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave, Galnefen.SaveSystem.VoSaveMetadata>
        {
            public override string Name { get { return "metadata"; } }
            public override bool IsReadOnly { get { return false; } }

            public metadata_Property()
            {
                // Copies the custom attributes of the public instance field named metadata on
                // VoSave, not on RoguelikePrototypeSave, onto this property, so attribute checks
                // made through the property see the field's attributes. If GetField finds no such
                // field it returns null and this constructor throws, which also stops Initialize
                // before the BattleActivityStateSave and RubbleActivityStateSave bags are
                // registered.
                AddAttributes (typeof(Galnefen.SaveSystem.VoSave).GetField("metadata", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetCustomAttributes());
            }

            public override Galnefen.SaveSystem.VoSaveMetadata GetValue(ref BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave container)  => container.metadata;
            public override void SetValue(ref BeastBreaker.Roguelike.Prototype.RoguelikePrototypeSave container, Galnefen.SaveSystem.VoSaveMetadata value) => container.metadata = value;
        }
    }

    /// <summary>
    /// Bag for BattleActivityStateSave, with beast as a string and beastClass as a
    /// BeastBreaker.Data.BeastClass value.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_Controllers_BattleActivityStateSave_PropertyBag : ContainerPropertyBag<BeastBreaker.Roguelike.Prototype.Controllers.BattleActivityStateSave>
    {
        public BeastBreaker_Roguelike_Prototype_Controllers_BattleActivityStateSave_PropertyBag() 
        {
            AddProperty(new beast_Property());
            AddProperty(new beastClass_Property());
        }

        class beast_Property : Property<BeastBreaker.Roguelike.Prototype.Controllers.BattleActivityStateSave, string>
        {
            public override string Name { get { return "beast"; } }
            public override bool IsReadOnly { get { return false; } }

            /// <summary>
            /// A null or empty beast string is stored and returned as is, since neither accessor
            /// checks it.
            /// </summary>
            public override string GetValue(ref BeastBreaker.Roguelike.Prototype.Controllers.BattleActivityStateSave container)  => container.beast;
            public override void SetValue(ref BeastBreaker.Roguelike.Prototype.Controllers.BattleActivityStateSave container, string value) => container.beast = value;
        }

        /// <summary>
        /// Exposes beastClass directly, with no check that the value matches the beast string.
        /// </summary>
        class beastClass_Property : Property<BeastBreaker.Roguelike.Prototype.Controllers.BattleActivityStateSave, BeastBreaker.Data.BeastClass>
        {
            public override string Name { get { return "beastClass"; } }
            public override bool IsReadOnly { get { return false; } }

            public override BeastBreaker.Data.BeastClass GetValue(ref BeastBreaker.Roguelike.Prototype.Controllers.BattleActivityStateSave container)  => container.beastClass;
            public override void SetValue(ref BeastBreaker.Roguelike.Prototype.Controllers.BattleActivityStateSave container, BeastBreaker.Data.BeastClass value) => container.beastClass = value;
        }
    }

    /// <summary>
    /// Bag for RubbleActivityStateSave, whose only property is techCollected.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_Controllers_RubbleActivityStateSave_PropertyBag : ContainerPropertyBag<BeastBreaker.Roguelike.Prototype.Controllers.RubbleActivityStateSave>
    {
        public BeastBreaker_Roguelike_Prototype_Controllers_RubbleActivityStateSave_PropertyBag() 
        {
            AddProperty(new techCollected_Property());
        }

        class techCollected_Property : Property<BeastBreaker.Roguelike.Prototype.Controllers.RubbleActivityStateSave, int>
        {
            public override string Name { get { return "techCollected"; } }
            public override bool IsReadOnly { get { return false; } }

            /// <summary>
            /// Reads and writes techCollected directly, so any int, negatives included, round-trips
            /// unchanged.
            /// </summary>
            public override int GetValue(ref BeastBreaker.Roguelike.Prototype.Controllers.RubbleActivityStateSave container)  => container.techCollected;
            public override void SetValue(ref BeastBreaker.Roguelike.Prototype.Controllers.RubbleActivityStateSave container, int value) => container.techCollected = value;
        }
    }

    /// <summary>
    /// Holds the single entry point that registers every bag listed in Initialize.
    /// </summary>
    class PropertyBagRegistry
    {
        /// <summary>
        /// BeforeSceneLoad makes Unity call Initialize once at startup, before the first scene
        /// loads, so objects in that scene already find these bags; Preserve keeps the method from
        /// being stripped, since nothing in this code calls it directly.
        /// </summary>
        [UnityEngine.Scripting.Preserve, UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Initialize()
        {
            // Each call builds one bag and passes it to PropertyBag.Register for that bag's
            // container type; a constructor that throws halts every call after it.
            PropertyBag.Register(new Data_Nettle_NettleCardSave_PropertyBag());
            PropertyBag.Register(new Data_Nettle_NettleDeckSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_BBSettings_PropertyBag());
            PropertyBag.Register(new BeastBreaker_BBGameSettings_PropertyBag());
            PropertyBag.Register(new System_Action_PropertyBag());
            PropertyBag.Register(new Galnefen_BaseGraphicsSettings_PropertyBag());
            PropertyBag.Register(new Galnefen_BaseAudioSettings_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Dialogue_GameStateEventDatabase_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Dialogue_DialogueGameStateEvent_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Dialogue_DialogueEvent_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Dialogue_DialogueCondition_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Dialogue_ScriptMetadataDatabase_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Dialogue_DialogueScriptMetadata_PropertyBag());
            PropertyBag.Register(new BeastBreaker_AssetManagement_AssetReferenceDialogueData_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Dialogue_StoryDatabase_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Dialogue_DialogueStory_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Dialogue_DialogueStoryPhase_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveGameState_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveBattleState_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveBeast_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveScoringStat_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveAvatar_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveEquippedWeapon_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveWorld_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveExpedition_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveProgression_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveBiomeStatus_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveCompanionVisibility_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveCompanionUsability_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveDialogue_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveStoryProgression_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveDialogueEvent_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveInventory_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveMaterials_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveSparks_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Save_BBSaveHistory_PropertyBag());
            PropertyBag.Register(new Galnefen_SaveSystem_VoSaveMetadata_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Resources_ResourceSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Save_BBRoguelikeSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Data_VegetableData_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_BattleSaveData_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_ConsumableSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_EnhancementSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_RelicSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_SwordPartSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_WeaponPartSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_InventoryStateSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_MetaStateSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_NarrativeStateSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_RunStateSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_AvatarStateSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Data_VariableModifierGroupSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Data_AgnosticVariableModifierSave_PropertyBag());
            // Registers a bag for the UnityEngine.Vector2Int type alongside the game's own save
            // types.
            PropertyBag.Register(new UnityEngine_Vector2Int_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_RogueMovement_CityMapSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_RogueMovement_CellSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_Controllers_SandControllerSave_PropertyBag());
            // These last four calls register the DeckSave<float>, RoguelikePrototypeSave,
            // BattleActivityStateSave and RubbleActivityStateSave bags defined above.
            PropertyBag.Register(new BeastBreaker_DeckSave_1_System_Single__PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_RoguelikePrototypeSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_Controllers_BattleActivityStateSave_PropertyBag());
            PropertyBag.Register(new BeastBreaker_Roguelike_Prototype_Controllers_RubbleActivityStateSave_PropertyBag());
        }
    }
}
