/*
 * Lets Unity.Properties visitors read and write the four fields of BattleSaveData: numVictories,
 * rivalBeast, the unlockedBeasts string list and rivalVegetable, a nested VegetableData. For the
 * nested value, a visitor descends through VegetableData's own bag. For the list, it uses the list
 * bag that the constructor registers just before it adds the list property.
 */
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Data;
using System.Collections.Generic;
using UnityEngine;
using Unity.Properties;
using Unity.Properties.Reflection;
using Unity.Serialization.Json;

namespace Unity.Properties.Generated
{
    class BeastBreaker_Roguelike_Prototype_BattleSaveData_PropertyBag : ContainerPropertyBag<BattleSaveData>
    {
        class numVictories_Property : Property<BattleSaveData, int>
        {
            public override string Name { get { return "numVictories"; } }
            public override bool IsReadOnly { get { return false; } }
            public override int GetValue(ref BattleSaveData container)
                => container.numVictories;
            public override void SetValue(ref BattleSaveData container, int value)
                => container.numVictories = value;
        }

        class rivalBeast_Property : Property<BattleSaveData, string>
        {
            public override string Name { get { return "rivalBeast"; } }
            public override bool IsReadOnly { get { return false; } }
            public override string GetValue(ref BattleSaveData container)
                => container.rivalBeast;
            public override void SetValue(ref BattleSaveData container, string value)
                => container.rivalBeast = value;
        }

        /// <summary>
        /// GetValue returns the stored list itself rather than a copy, so elements a visitor adds
        /// or removes land in the container's own list. SetValue replaces the field outright and
        /// takes null as readily as a list.
        /// </summary>
        class unlockedBeasts_Property : Property<BattleSaveData, List<string>>
        {
            public override string Name { get { return "unlockedBeasts"; } }
            public override bool IsReadOnly { get { return false; } }
            public override List<string> GetValue(ref BattleSaveData container)
                => container.unlockedBeasts;
            public override void SetValue(ref BattleSaveData container, List<string> value)
                => container.unlockedBeasts = value;
        }

        /// <summary>
        /// rivalVegetable is a container in its own right, so visitors go into its commonName and
        /// tastiness fields instead of treating it as one value.
        /// </summary>
        class rivalVegetable_Property : Property<BattleSaveData, VegetableData>
        {
            public override string Name { get { return "rivalVegetable"; } }
            public override bool IsReadOnly { get { return false; } }
            public override VegetableData GetValue(ref BattleSaveData container)
                => container.rivalVegetable;
            public override void SetValue(ref BattleSaveData container, VegetableData value)
                => container.rivalVegetable = value;
        }

        public BeastBreaker_Roguelike_Prototype_BattleSaveData_PropertyBag()
        {
            AddProperty(new numVictories_Property());
            AddProperty(new rivalBeast_Property());
            // Registering a property bag for List<string> with string elements gives visitors a
            // bag to walk unlockedBeasts' elements with. It is done before the list property is
            // added.
            PropertyBag.RegisterList<BattleSaveData, List<string>, string>();
            AddProperty(new unlockedBeasts_Property());
            AddProperty(new rivalVegetable_Property());
        }
    }
}
