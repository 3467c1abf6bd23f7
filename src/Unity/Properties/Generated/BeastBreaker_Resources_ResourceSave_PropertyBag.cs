/*
 * Exposes the five fields of ResourceSave to Unity.Properties visitors, including the JSON
 * serializer, as writable properties: startAmount, amount and max as ints, and canGoPastMax and
 * canGoNegative as bools. Each property gets and sets its field directly. The bag applies no range
 * checks, so amount can be written above max or below zero whatever the two flags say. The flags
 * are stored like any other value and are not enforced here.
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
    /// The constructor builds the five property objects once, and visitors meet them in the order
    /// they are added.
    /// </summary>
    class BeastBreaker_Resources_ResourceSave_PropertyBag : ContainerPropertyBag<ResourceSave>
    {
        class startAmount_Property : Property<ResourceSave, int>
        {
            /// <summary>
            /// Changing a Name string changes the key that saved data must carry for its value to
            /// be read back into this field.
            /// </summary>
            public override string Name { get { return "startAmount"; } }
            public override bool IsReadOnly { get { return false; } }
            public override int GetValue(ref ResourceSave container)
                => container.startAmount;
            public override void SetValue(ref ResourceSave container, int value)
                => container.startAmount = value;
        }

        class amount_Property : Property<ResourceSave, int>
        {
            public override string Name { get { return "amount"; } }
            public override bool IsReadOnly { get { return false; } }
            public override int GetValue(ref ResourceSave container)
                => container.amount;
            /// <summary>
            /// Any int is accepted and stored as it is, including a negative number or one greater
            /// than max.
            /// </summary>
            public override void SetValue(ref ResourceSave container, int value)
                => container.amount = value;
        }

        class max_Property : Property<ResourceSave, int>
        {
            public override string Name { get { return "max"; } }
            public override bool IsReadOnly { get { return false; } }
            public override int GetValue(ref ResourceSave container)
                => container.max;
            /// <summary>
            /// Setting max leaves amount untouched, so a stored amount can be left above the new
            /// max.
            /// </summary>
            public override void SetValue(ref ResourceSave container, int value)
                => container.max = value;
        }

        class canGoPastMax_Property : Property<ResourceSave, bool>
        {
            public override string Name { get { return "canGoPastMax"; } }
            public override bool IsReadOnly { get { return false; } }
            public override bool GetValue(ref ResourceSave container)
                => container.canGoPastMax;
            /// <summary>
            /// Only the bool is copied. Nothing in this bag reads canGoPastMax or canGoNegative to
            /// limit amount.
            /// </summary>
            public override void SetValue(ref ResourceSave container, bool value)
                => container.canGoPastMax = value;
        }

        class canGoNegative_Property : Property<ResourceSave, bool>
        {
            public override string Name { get { return "canGoNegative"; } }
            public override bool IsReadOnly { get { return false; } }
            public override bool GetValue(ref ResourceSave container)
                => container.canGoNegative;
            public override void SetValue(ref ResourceSave container, bool value)
                => container.canGoNegative = value;
        }

        public BeastBreaker_Resources_ResourceSave_PropertyBag()
        {
            AddProperty(new startAmount_Property());
            AddProperty(new amount_Property());
            AddProperty(new max_Property());
            AddProperty(new canGoPastMax_Property());
            AddProperty(new canGoNegative_Property());
        }
    }
}
