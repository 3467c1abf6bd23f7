/*
 * Describes VoSaveMetadata to Unity.Properties as sixteen writable properties, so visitors such as
 * the JSON serializer can read and write each field by name. Most fields are plain strings or
 * numbers. game holds a VoGame, and saveSystemVersions, buildVersions and appVersions are lists
 * whose bags the constructor registers right before adding each one. The saveId property's
 * constructor copies the attributes declared on that field. The bag is used wherever a
 * VoSaveMetadata is visited, including as the metadata property of BBRoguelikeSave.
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
using Galnefen;
using Galnefen.SaveSystem;
using Object = UnityEngine.Object;

namespace Unity.Properties.Generated
{
    class Galnefen_SaveSystem_VoSaveMetadata_PropertyBag : ContainerPropertyBag<VoSaveMetadata>
    {
        /// <summary>
        /// How game is visited depends on what kind of type VoGame is. A container type is walked
        /// through its own bag, while an enum or primitive is read and written as a single value.
        /// </summary>
        class game_Property : Property<VoSaveMetadata, VoGame>
        {
            public override string Name { get { return "game"; } }
            public override bool IsReadOnly { get { return false; } }
            public override VoGame GetValue(ref VoSaveMetadata container)
                => container.game;
            public override void SetValue(ref VoSaveMetadata container, VoGame value)
                => container.game = value;
        }

        class name_Property : Property<VoSaveMetadata, string>
        {
            public override string Name { get { return "name"; } }
            public override bool IsReadOnly { get { return false; } }
            public override string GetValue(ref VoSaveMetadata container)
                => container.name;
            public override void SetValue(ref VoSaveMetadata container, string value)
                => container.name = value;
        }

        /// <summary>
        /// nameLocalizationKey is a separate string from name. Setting one through its property
        /// never changes the other.
        /// </summary>
        class nameLocalizationKey_Property : Property<VoSaveMetadata, string>
        {
            public override string Name { get { return "nameLocalizationKey"; } }
            public override bool IsReadOnly { get { return false; } }
            public override string GetValue(ref VoSaveMetadata container)
                => container.nameLocalizationKey;
            public override void SetValue(ref VoSaveMetadata container, string value)
                => container.nameLocalizationKey = value;
        }

        /// <summary>
        /// snapshot is stored as whatever string is given, null included. This bag does not parse
        /// or check it.
        /// </summary>
        class snapshot_Property : Property<VoSaveMetadata, string>
        {
            public override string Name { get { return "snapshot"; } }
            public override bool IsReadOnly { get { return false; } }
            public override string GetValue(ref VoSaveMetadata container)
                => container.snapshot;
            public override void SetValue(ref VoSaveMetadata container, string value)
                => container.snapshot = value;
        }

        class saveId_Property : Property<VoSaveMetadata, string>
        {
            public override string Name { get { return "saveId"; } }
            public override bool IsReadOnly { get { return false; } }

            /// <summary>
            /// Copies the custom attributes declared on VoSaveMetadata's public instance field
            /// saveId onto this property, so attribute-aware visitors treat it as they would the
            /// field. If that field is renamed or stops being public, GetField returns null and the
            /// extension call throws. Then no VoSaveMetadata bag can be built, and
            /// BBRoguelikeSave's metadata cannot be visited.
            /// </summary>
            public saveId_Property()
            {
                AddAttributes(typeof(VoSaveMetadata).GetField("saveId", BindingFlags.Instance | BindingFlags.Public).GetCustomAttributes());
            }

            public override string GetValue(ref VoSaveMetadata container)
                => container.saveId;
            public override void SetValue(ref VoSaveMetadata container, string value)
                => container.saveId = value;
        }

        /// <summary>
        /// lineageId, overwriteId and saveId are three independent strings. The bag keeps no link
        /// between them.
        /// </summary>
        class lineageId_Property : Property<VoSaveMetadata, string>
        {
            public override string Name { get { return "lineageId"; } }
            public override bool IsReadOnly { get { return false; } }
            public override string GetValue(ref VoSaveMetadata container)
                => container.lineageId;
            public override void SetValue(ref VoSaveMetadata container, string value)
                => container.lineageId = value;
        }

        class overwriteId_Property : Property<VoSaveMetadata, string>
        {
            public override string Name { get { return "overwriteId"; } }
            public override bool IsReadOnly { get { return false; } }
            public override string GetValue(ref VoSaveMetadata container)
                => container.overwriteId;
            public override void SetValue(ref VoSaveMetadata container, string value)
                => container.overwriteId = value;
        }

        /// <summary>
        /// saveCount is stored exactly as set. Nothing here increments it on save or checks it
        /// against anything.
        /// </summary>
        class saveCount_Property : Property<VoSaveMetadata, int>
        {
            public override string Name { get { return "saveCount"; } }
            public override bool IsReadOnly { get { return false; } }
            public override int GetValue(ref VoSaveMetadata container)
                => container.saveCount;
            public override void SetValue(ref VoSaveMetadata container, int value)
                => container.saveCount = value;
        }

        /// <summary>
        /// datetime and numericDatetime are two separate fields. Setting one through its property
        /// does not update the other, so they can disagree.
        /// </summary>
        class datetime_Property : Property<VoSaveMetadata, string>
        {
            public override string Name { get { return "datetime"; } }
            public override bool IsReadOnly { get { return false; } }
            public override string GetValue(ref VoSaveMetadata container)
                => container.datetime;
            public override void SetValue(ref VoSaveMetadata container, string value)
                => container.datetime = value;
        }

        /// <summary>
        /// The value is typed long, so numbers beyond int range keep their full width when read and
        /// written.
        /// </summary>
        class numericDatetime_Property : Property<VoSaveMetadata, long>
        {
            public override string Name { get { return "numericDatetime"; } }
            public override bool IsReadOnly { get { return false; } }
            public override long GetValue(ref VoSaveMetadata container)
                => container.numericDatetime;
            public override void SetValue(ref VoSaveMetadata container, long value)
                => container.numericDatetime = value;
        }

        /// <summary>
        /// saveSystemVersion holds one int, while saveSystemVersions holds a list. They are
        /// unrelated properties here, and writing one leaves the other as it was.
        /// </summary>
        class saveSystemVersion_Property : Property<VoSaveMetadata, int>
        {
            public override string Name { get { return "saveSystemVersion"; } }
            public override bool IsReadOnly { get { return false; } }
            public override int GetValue(ref VoSaveMetadata container)
                => container.saveSystemVersion;
            public override void SetValue(ref VoSaveMetadata container, int value)
                => container.saveSystemVersion = value;
        }

        class saveSystemVersions_Property : Property<VoSaveMetadata, List<int>>
        {
            public override string Name { get { return "saveSystemVersions"; } }
            public override bool IsReadOnly { get { return false; } }
            /// <summary>
            /// GetValue returns the stored List&lt;int&gt; itself rather than a copy, so a visitor
            /// adding elements changes the metadata's own list.
            /// </summary>
            public override List<int> GetValue(ref VoSaveMetadata container)
                => container.saveSystemVersions;
            public override void SetValue(ref VoSaveMetadata container, List<int> value)
                => container.saveSystemVersions = value;
        }

        class buildVersion_Property : Property<VoSaveMetadata, string>
        {
            public override string Name { get { return "buildVersion"; } }
            public override bool IsReadOnly { get { return false; } }
            public override string GetValue(ref VoSaveMetadata container)
                => container.buildVersion;
            public override void SetValue(ref VoSaveMetadata container, string value)
                => container.buildVersion = value;
        }

        /// <summary>
        /// Like buildVersion and buildVersions, appVersion and appVersions are a single string and
        /// a list kept apart. Each list is returned as the stored instance.
        /// </summary>
        class buildVersions_Property : Property<VoSaveMetadata, List<string>>
        {
            public override string Name { get { return "buildVersions"; } }
            public override bool IsReadOnly { get { return false; } }
            public override List<string> GetValue(ref VoSaveMetadata container)
                => container.buildVersions;
            public override void SetValue(ref VoSaveMetadata container, List<string> value)
                => container.buildVersions = value;
        }

        class appVersion_Property : Property<VoSaveMetadata, string>
        {
            public override string Name { get { return "appVersion"; } }
            public override bool IsReadOnly { get { return false; } }
            public override string GetValue(ref VoSaveMetadata container)
                => container.appVersion;
            public override void SetValue(ref VoSaveMetadata container, string value)
                => container.appVersion = value;
        }

        class appVersions_Property : Property<VoSaveMetadata, List<string>>
        {
            public override string Name { get { return "appVersions"; } }
            public override bool IsReadOnly { get { return false; } }
            public override List<string> GetValue(ref VoSaveMetadata container)
                => container.appVersions;
            public override void SetValue(ref VoSaveMetadata container, List<string> value)
                => container.appVersions = value;
        }

        /// <summary>
        /// The order of AddProperty calls is the order visitors walk the properties, and so the
        /// order the fields are written in.
        /// </summary>
        public Galnefen_SaveSystem_VoSaveMetadata_PropertyBag()
        {
            AddProperty(new game_Property());
            AddProperty(new name_Property());
            AddProperty(new nameLocalizationKey_Property());
            AddProperty(new snapshot_Property());
            AddProperty(new saveId_Property());
            AddProperty(new lineageId_Property());
            AddProperty(new overwriteId_Property());
            AddProperty(new saveCount_Property());
            AddProperty(new datetime_Property());
            AddProperty(new numericDatetime_Property());
            AddProperty(new saveSystemVersion_Property());
            // Registers a bag for List<int> with int elements before saveSystemVersions is added,
            // so visitors can go into that list's elements.
            PropertyBag.RegisterList<VoSaveMetadata, List<int>, int>();
            AddProperty(new saveSystemVersions_Property());
            AddProperty(new buildVersion_Property());
            // Registers a List<string> bag ahead of buildVersions, so its string elements can be
            // visited.
            PropertyBag.RegisterList<VoSaveMetadata, List<string>, string>();
            AddProperty(new buildVersions_Property());
            AddProperty(new appVersion_Property());
            // As before buildVersions, a List<string> bag is registered ahead of appVersions, the
            // third list-typed property in this bag.
            PropertyBag.RegisterList<VoSaveMetadata, List<string>, string>();
            AddProperty(new appVersions_Property());
        }
    }
}
