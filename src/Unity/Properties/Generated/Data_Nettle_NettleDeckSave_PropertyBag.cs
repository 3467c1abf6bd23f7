/*
 * Describes NettleDeckSave to Unity.Properties as two float lists, items and deck, followed by two
 * ints, index and randomness, visited in that order. A List<float> bag is registered before each
 * list property so visitors can enumerate the float elements, while the ints are plain scalar
 * properties. Every property simply reads or assigns its field on the ref container.
 */
using System.Collections.Generic;
using Data.Nettle;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for NettleDeckSave.
    /// </summary>
    class Data_Nettle_NettleDeckSave_PropertyBag : ContainerPropertyBag<NettleDeckSave>
    {
        public Data_Nettle_NettleDeckSave_PropertyBag()
        {
            // Both list properties use List<float>, so this registration and the one before deck
            // name identical type arguments.
            PropertyBag.RegisterList<NettleDeckSave, List<float>, float>();
            AddProperty(new items_Property());
            PropertyBag.RegisterList<NettleDeckSave, List<float>, float>();
            AddProperty(new deck_Property());
            // index is stored as any int; the property does not compare it with the length of
            // either list.
            AddProperty(new index_Property());
            // randomness is likewise an unchecked int copied in and out.
            AddProperty(new randomness_Property());
        }

        class items_Property : Property<NettleDeckSave, List<float>>
        {
            public override string Name => "items";
            public override bool IsReadOnly => false;
            public override List<float> GetValue(ref NettleDeckSave container) => container.items;
            public override void SetValue(ref NettleDeckSave container, List<float> value) => container.items = value;
        }

        class deck_Property : Property<NettleDeckSave, List<float>>
        {
            public override string Name => "deck";
            public override bool IsReadOnly => false;
            public override List<float> GetValue(ref NettleDeckSave container) => container.deck;
            public override void SetValue(ref NettleDeckSave container, List<float> value) => container.deck = value;
        }

        class index_Property : Property<NettleDeckSave, int>
        {
            public override string Name => "index";
            public override bool IsReadOnly => false;
            public override int GetValue(ref NettleDeckSave container) => container.index;
            public override void SetValue(ref NettleDeckSave container, int value) => container.index = value;
        }

        class randomness_Property : Property<NettleDeckSave, int>
        {
            public override string Name => "randomness";
            public override bool IsReadOnly => false;
            public override int GetValue(ref NettleDeckSave container) => container.randomness;
            public override void SetValue(ref NettleDeckSave container, int value) => container.randomness = value;
        }
    }
}
