/*
 * Maps BBSaveMaterials for Unity.Properties: an int dust count, a list of BBSaveSparks records and
 * a list of string names in discoveredSparks, visited in that order. List bags for both element
 * types are registered just before their properties, so visitors can step into the elements. Each
 * BBSaveSparks element is itself described by the BBSaveSparks bag.
 */
using System.Collections.Generic;
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveMaterials.
    /// </summary>
    class BeastBreaker_Save_BBSaveMaterials_PropertyBag : ContainerPropertyBag<BBSaveMaterials>
    {
        public BeastBreaker_Save_BBSaveMaterials_PropertyBag()
        {
            AddProperty(new dust_Property());
            // The element type here is BBSaveSparks, not string, so this registration produces a
            // different list bag from the one registered before discoveredSparks.
            PropertyBag.RegisterList<BBSaveMaterials, List<BBSaveSparks>, BBSaveSparks>();
            AddProperty(new sparks_Property());
            PropertyBag.RegisterList<BBSaveMaterials, List<string>, string>();
            AddProperty(new discoveredSparks_Property());
        }

        class dust_Property : Property<BBSaveMaterials, int>
        {
            public override string Name => "dust";
            public override bool IsReadOnly => false;
            /// <summary>
            /// dust is an int, so GetValue returns a copy, and changing the returned number does
            /// not change the container until SetValue is called.
            /// </summary>
            public override int GetValue(ref BBSaveMaterials container) => container.dust;
            public override void SetValue(ref BBSaveMaterials container, int value) => container.dust = value;
        }

        class sparks_Property : Property<BBSaveMaterials, List<BBSaveSparks>>
        {
            public override string Name => "sparks";
            public override bool IsReadOnly => false;
            public override List<BBSaveSparks> GetValue(ref BBSaveMaterials container) => container.sparks;
            public override void SetValue(ref BBSaveMaterials container, List<BBSaveSparks> value) => container.sparks = value;
        }

        class discoveredSparks_Property : Property<BBSaveMaterials, List<string>>
        {
            public override string Name => "discoveredSparks";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveMaterials container) => container.discoveredSparks;
            public override void SetValue(ref BBSaveMaterials container, List<string> value) => container.discoveredSparks = value;
        }
    }
}
