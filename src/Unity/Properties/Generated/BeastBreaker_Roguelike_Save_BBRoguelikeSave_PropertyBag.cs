/*
 * Describes BBRoguelikeSave to Unity.Properties as seven writable properties: scene, sceneState,
 * numSnails, favoriteCompanion, unlockedCompanions, favoriteVegetable and metadata. Each reads or
 * writes its field directly. The constructor adds them in that order and registers a List<string>
 * bag just before the list property, so the list's elements can be visited. favoriteVegetable and
 * metadata are containers that visitors descend into through their own bags. metadata also carries
 * attributes copied from the field of that name on VoSave.
 */
using BeastBreaker.Data;
using BeastBreaker.Resources;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Unity.Properties;
using Unity.Properties.Reflection;
using Unity.Serialization.Json;
using Galnefen.SaveSystem;
using Object = UnityEngine.Object;

namespace Unity.Properties.Generated
{
    class BeastBreaker_Roguelike_Save_BBRoguelikeSave_PropertyBag : ContainerPropertyBag<BeastBreaker.Roguelike.Save.BBRoguelikeSave>
    {
        class scene_Property : Property<BeastBreaker.Roguelike.Save.BBRoguelikeSave, SceneID>
        {
            public override string Name { get { return "scene"; } }
            public override bool IsReadOnly { get { return false; } }
            public override SceneID GetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container)
                => container.scene;
            public override void SetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container, SceneID value)
                => container.scene = value;
        }

        /// <summary>
        /// The value type is System.Object, so visitors get no static type from this property. How
        /// sceneState is read or written depends on the runtime type of the object it holds, and a
        /// null value has none.
        /// </summary>
        class sceneState_Property : Property<BeastBreaker.Roguelike.Save.BBRoguelikeSave, System.Object>
        {
            public override string Name { get { return "sceneState"; } }
            public override bool IsReadOnly { get { return false; } }
            public override System.Object GetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container)
                => container.sceneState;
            public override void SetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container, System.Object value)
                => container.sceneState = value;
        }

        /// <summary>
        /// Any int is stored as given. Nothing in this bag checks numSnails against a limit.
        /// </summary>
        class numSnails_Property : Property<BeastBreaker.Roguelike.Save.BBRoguelikeSave, int>
        {
            public override string Name { get { return "numSnails"; } }
            public override bool IsReadOnly { get { return false; } }
            public override int GetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container)
                => container.numSnails;
            public override void SetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container, int value)
                => container.numSnails = value;
        }

        class favoriteCompanion_Property : Property<BeastBreaker.Roguelike.Save.BBRoguelikeSave, string>
        {
            public override string Name { get { return "favoriteCompanion"; } }
            public override bool IsReadOnly { get { return false; } }
            public override string GetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container)
                => container.favoriteCompanion;
            public override void SetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container, string value)
                => container.favoriteCompanion = value;
        }

        /// <summary>
        /// GetValue returns the stored list itself, so changes a visitor makes to its elements go
        /// straight into the save.
        /// </summary>
        class unlockedCompanions_Property : Property<BeastBreaker.Roguelike.Save.BBRoguelikeSave, List<string>>
        {
            public override string Name { get { return "unlockedCompanions"; } }
            public override bool IsReadOnly { get { return false; } }
            public override List<string> GetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container)
                => container.unlockedCompanions;
            public override void SetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container, List<string> value)
                => container.unlockedCompanions = value;
        }

        /// <summary>
        /// favoriteVegetable is visited through the VegetableData bag, so its commonName and
        /// tastiness are nested under this property's key.
        /// </summary>
        class favoriteVegetable_Property : Property<BeastBreaker.Roguelike.Save.BBRoguelikeSave, BeastBreaker.Data.VegetableData>
        {
            public override string Name { get { return "favoriteVegetable"; } }
            public override bool IsReadOnly { get { return false; } }
            public override BeastBreaker.Data.VegetableData GetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container)
                => container.favoriteVegetable;
            public override void SetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container, BeastBreaker.Data.VegetableData value)
                => container.favoriteVegetable = value;
        }

        class metadata_Property : Property<BeastBreaker.Roguelike.Save.BBRoguelikeSave, VoSaveMetadata>
        {
            public override string Name { get { return "metadata"; } }
            public override bool IsReadOnly { get { return false; } }

            /// <summary>
            /// Copies the custom attributes of VoSave's public instance field named metadata onto
            /// this property, so visitors that check attributes see the same ones the field has. If
            /// VoSave has no public instance field of that name, GetField returns null and the
            /// GetCustomAttributes extension throws. In that case this property, and with it the
            /// whole bag, cannot be constructed.
            /// </summary>
            public metadata_Property()
            {
                AddAttributes(typeof(VoSave).GetField("metadata", BindingFlags.Instance | BindingFlags.Public).GetCustomAttributes());
            }

            public override VoSaveMetadata GetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container)
                => container.metadata;
            public override void SetValue(ref BeastBreaker.Roguelike.Save.BBRoguelikeSave container, VoSaveMetadata value)
                => container.metadata = value;
        }

        public BeastBreaker_Roguelike_Save_BBRoguelikeSave_PropertyBag()
        {
            AddProperty(new scene_Property());
            AddProperty(new sceneState_Property());
            AddProperty(new numSnails_Property());
            AddProperty(new favoriteCompanion_Property());
            // Registering the List<string> bag before unlockedCompanions is added means visitors
            // have a bag for the list's string elements when they reach it.
            PropertyBag.RegisterList<BeastBreaker.Roguelike.Save.BBRoguelikeSave, List<string>, string>();
            AddProperty(new unlockedCompanions_Property());
            AddProperty(new favoriteVegetable_Property());
            // metadata is added last, so it comes after every other field whenever this bag is
            // walked.
            AddProperty(new metadata_Property());
        }
    }
}
