/*
 * Exposes NettleCardSave to Unity.Properties with a single read-write string property, definition,
 * that reads and writes the field on the ref container.
 */
using Data.Nettle;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for NettleCardSave.
    /// </summary>
    class Data_Nettle_NettleCardSave_PropertyBag : ContainerPropertyBag<NettleCardSave>
    {
        public Data_Nettle_NettleCardSave_PropertyBag()
        {
            AddProperty(new definition_Property());
        }

        class definition_Property : Property<NettleCardSave, string>
        {
            public override string Name => "definition";
            public override bool IsReadOnly => false;
            /// <summary>
            /// A null definition is returned and stored as null; the property does no lookup or
            /// validation of the string.
            /// </summary>
            public override string GetValue(ref NettleCardSave container) => container.definition;
            public override void SetValue(ref NettleCardSave container, string value) => container.definition = value;
        }
    }
}
