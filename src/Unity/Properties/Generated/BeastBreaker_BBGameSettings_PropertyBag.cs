/*
 * Lets Unity.Properties visitors read and write the three game settings of BBGameSettings by name:
 * zoomIntensity and shakeIntensity as floats, and fastMode as a bool. The constructor registers
 * one property object per field. Each object's getter and setter go straight to the container's
 * public field.
 */
using BeastBreaker;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBGameSettings.
    /// </summary>
    class BeastBreaker_BBGameSettings_PropertyBag : ContainerPropertyBag<BBGameSettings>
    {
        /// <summary>
        /// Properties are added in this order, which is the order a visitor walks them.
        /// </summary>
        public BeastBreaker_BBGameSettings_PropertyBag()
        {
            AddProperty(new zoomIntensity_Property());
            AddProperty(new shakeIntensity_Property());
            AddProperty(new fastMode_Property());
        }

        /// <summary>
        /// Name is the key for lookups by name, so it stays equal to the field name.
        /// </summary>
        class zoomIntensity_Property : Property<BBGameSettings, float>
        {
            public override string Name => "zoomIntensity";
            public override bool IsReadOnly => false;
            public override float GetValue(ref BBGameSettings container) => container.zoomIntensity;
            public override void SetValue(ref BBGameSettings container, float value) => container.zoomIntensity = value;
        }

        class shakeIntensity_Property : Property<BBGameSettings, float>
        {
            public override string Name => "shakeIntensity";
            public override bool IsReadOnly => false;
            public override float GetValue(ref BBGameSettings container) => container.shakeIntensity;
            public override void SetValue(ref BBGameSettings container, float value) => container.shakeIntensity = value;
        }

        class fastMode_Property : Property<BBGameSettings, bool>
        {
            public override string Name => "fastMode";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BBGameSettings container) => container.fastMode;
            public override void SetValue(ref BBGameSettings container, bool value) => container.fastMode = value;
        }
    }
}
