/*
 * Describes VegetableData to Unity.Properties as a container with two writable fields, commonName
 * (a string) and tastiness (an int). Each nested property class reads or writes one field
 * directly, and the constructor adds both to the bag so that visitors, such as the JSON
 * serializer, can reach them.
 */
using BeastBreaker.Data;
using BeastBreaker.Resources;
using System;
using UnityEngine;
using Unity.Properties;
using Unity.Properties.Reflection;
using Unity.Serialization.Json;
using Galnefen.SaveSystem;
using Object = UnityEngine.Object;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Visitors that reach a VegetableData use this bag and walk its properties in the order the
    /// constructor adds them.
    /// </summary>
    class BeastBreaker_Data_VegetableData_PropertyBag : ContainerPropertyBag<VegetableData>
    {
        class commonName_Property : Property<VegetableData, string>
        {
            /// <summary>
            /// The returned string, not the C# field, is the key this property is found and written
            /// under.
            /// </summary>
            public override string Name { get { return "commonName"; } }
            public override bool IsReadOnly { get { return false; } }
            public override string GetValue(ref VegetableData container)
                => container.commonName;
            /// <summary>
            /// Because the container comes in by ref, the assignment changes the caller's own
            /// instance even if VegetableData is a value type.
            /// </summary>
            public override void SetValue(ref VegetableData container, string value)
                => container.commonName = value;
        }

        class tastiness_Property : Property<VegetableData, int>
        {
            public override string Name { get { return "tastiness"; } }
            public override bool IsReadOnly { get { return false; } }
            public override int GetValue(ref VegetableData container)
                => container.tastiness;
            public override void SetValue(ref VegetableData container, int value)
                => container.tastiness = value;
        }

        public BeastBreaker_Data_VegetableData_PropertyBag()
        {
            AddProperty(new commonName_Property());
            AddProperty(new tastiness_Property());
        }
    }
}
