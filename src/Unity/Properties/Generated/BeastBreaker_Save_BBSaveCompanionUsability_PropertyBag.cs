/*
 * Exposes BBSaveCompanionUsability's companion string and isUsable flag to Unity.Properties
 * visitors by name, so a visitor can read or change whether a companion is usable without
 * reflection.
 */
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveCompanionUsability.
    /// </summary>
    class BeastBreaker_Save_BBSaveCompanionUsability_PropertyBag : ContainerPropertyBag<BBSaveCompanionUsability>
    {
        /// <summary>
        /// The Name "companion" also appears in the BBSaveCompanionVisibility bag, but each nested
        /// class reads only its own container type, so the two never mix.
        /// </summary>
        public BeastBreaker_Save_BBSaveCompanionUsability_PropertyBag()
        {
            AddProperty(new companion_Property());
            AddProperty(new isUsable_Property());
        }

        class companion_Property : Property<BBSaveCompanionUsability, string>
        {
            public override string Name => "companion";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveCompanionUsability container) => container.companion;
            public override void SetValue(ref BBSaveCompanionUsability container, string value) => container.companion = value;
        }

        class isUsable_Property : Property<BBSaveCompanionUsability, bool>
        {
            public override string Name => "isUsable";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BBSaveCompanionUsability container) => container.isUsable;
            public override void SetValue(ref BBSaveCompanionUsability container, bool value) => container.isUsable = value;
        }
    }
}
