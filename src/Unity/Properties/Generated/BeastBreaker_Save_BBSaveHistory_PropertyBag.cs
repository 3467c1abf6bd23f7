/*
 * Exposes the fixes list of BBSaveHistory to Unity.Properties as its single read-write property.
 */
using System.Collections.Generic;
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveHistory.
    /// </summary>
    class BeastBreaker_Save_BBSaveHistory_PropertyBag : ContainerPropertyBag<BBSaveHistory>
    {
        public BeastBreaker_Save_BBSaveHistory_PropertyBag()
        {
            // Registering a list bag for List<string> on this container gives visitors a way to
            // enumerate and set the strings inside fixes, not just the list reference.
            PropertyBag.RegisterList<BBSaveHistory, List<string>, string>();
            AddProperty(new fixes_Property());
        }

        class fixes_Property : Property<BBSaveHistory, List<string>>
        {
            public override string Name => "fixes";
            public override bool IsReadOnly => false;
            public override List<string> GetValue(ref BBSaveHistory container) => container.fixes;
            public override void SetValue(ref BBSaveHistory container, List<string> value) => container.fixes = value;
        }
    }
}
