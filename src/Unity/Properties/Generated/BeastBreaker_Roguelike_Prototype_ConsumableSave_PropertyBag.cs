/*
 * Exposes two writable fields of ConsumableSave to Unity.Properties visitors: uses, a nested
 * ResourceSave, and definition, a string.
 */
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Resources;
using UnityEngine;
using Unity.Properties;
using Unity.Properties.Reflection;
using Unity.Serialization.Json;

namespace Unity.Properties.Generated
{
    class BeastBreaker_Roguelike_Prototype_ConsumableSave_PropertyBag : ContainerPropertyBag<ConsumableSave>
    {
        /// <summary>
        /// Visiting uses continues into the ResourceSave bag, so its five fields are read and
        /// written as children of this property.
        /// </summary>
        class uses_Property : Property<ConsumableSave, ResourceSave>
        {
            public override string Name { get { return "uses"; } }
            public override bool IsReadOnly { get { return false; } }
            public override ResourceSave GetValue(ref ConsumableSave container)
                => container.uses;
            public override void SetValue(ref ConsumableSave container, ResourceSave value)
                => container.uses = value;
        }

        class definition_Property : Property<ConsumableSave, string>
        {
            public override string Name { get { return "definition"; } }
            public override bool IsReadOnly { get { return false; } }
            public override string GetValue(ref ConsumableSave container)
                => container.definition;
            public override void SetValue(ref ConsumableSave container, string value)
                => container.definition = value;
        }

        /// <summary>
        /// The properties are added in the order visitors will meet them: uses first, then
        /// definition.
        /// </summary>
        public BeastBreaker_Roguelike_Prototype_ConsumableSave_PropertyBag()
        {
            AddProperty(new uses_Property());
            AddProperty(new definition_Property());
        }
    }
}
