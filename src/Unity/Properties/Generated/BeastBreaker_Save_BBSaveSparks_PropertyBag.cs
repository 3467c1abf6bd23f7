/*
 * Describes one BBSaveSparks record for Unity.Properties: a string type followed by two int
 * counts, sparks and motes, all read-write. Containers of this type are the elements of the sparks
 * list in BBSaveMaterials and are reached through the list bag registered there.
 */
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveSparks.
    /// </summary>
    class BeastBreaker_Save_BBSaveSparks_PropertyBag : ContainerPropertyBag<BBSaveSparks>
    {
        public BeastBreaker_Save_BBSaveSparks_PropertyBag()
        {
            AddProperty(new type_Property());
            AddProperty(new sparks_Property());
            AddProperty(new motes_Property());
        }

        class type_Property : Property<BBSaveSparks, string>
        {
            public override string Name => "type";
            public override bool IsReadOnly => false;
            /// <summary>
            /// type is returned and stored as given, so a null value survives a round trip
            /// unchanged.
            /// </summary>
            public override string GetValue(ref BBSaveSparks container) => container.type;
            public override void SetValue(ref BBSaveSparks container, string value) => container.type = value;
        }

        /// <summary>
        /// This sparks property shares its name with BBSaveMaterials.sparks, but here it is an int
        /// count on a single record, not the list of records.
        /// </summary>
        class sparks_Property : Property<BBSaveSparks, int>
        {
            public override string Name => "sparks";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveSparks container) => container.sparks;
            public override void SetValue(ref BBSaveSparks container, int value) => container.sparks = value;
        }

        class motes_Property : Property<BBSaveSparks, int>
        {
            public override string Name => "motes";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BBSaveSparks container) => container.motes;
            public override void SetValue(ref BBSaveSparks container, int value) => container.motes = value;
        }
    }
}
