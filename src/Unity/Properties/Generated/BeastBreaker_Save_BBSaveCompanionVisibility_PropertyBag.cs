/*
 * Exposes BBSaveCompanionVisibility's companion string and isVisible flag to Unity.Properties
 * visitors by name, in the same shape as the usability record but with a visibility flag in place
 * of the usability flag.
 */
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveCompanionVisibility.
    /// </summary>
    class BeastBreaker_Save_BBSaveCompanionVisibility_PropertyBag : ContainerPropertyBag<BBSaveCompanionVisibility>
    {
        /// <summary>
        /// companion is added before isVisible, so visitors meet the name before the flag that
        /// applies to it.
        /// </summary>
        public BeastBreaker_Save_BBSaveCompanionVisibility_PropertyBag()
        {
            AddProperty(new companion_Property());
            AddProperty(new isVisible_Property());
        }

        class companion_Property : Property<BBSaveCompanionVisibility, string>
        {
            public override string Name => "companion";
            public override bool IsReadOnly => false;
            public override string GetValue(ref BBSaveCompanionVisibility container) => container.companion;
            public override void SetValue(ref BBSaveCompanionVisibility container, string value) => container.companion = value;
        }

        class isVisible_Property : Property<BBSaveCompanionVisibility, bool>
        {
            public override string Name => "isVisible";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BBSaveCompanionVisibility container) => container.isVisible;
            public override void SetValue(ref BBSaveCompanionVisibility container, bool value) => container.isVisible = value;
        }
    }
}
