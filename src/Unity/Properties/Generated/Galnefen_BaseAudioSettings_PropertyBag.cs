/*
 * Exposes BaseAudioSettings to Unity.Properties as three read-write float levels, masterLevel,
 * sfxLevel and musicLevel, added and visited in that order. Each nested property forwards straight
 * to the matching field on the ref container, so no clamping or scaling happens here.
 */
using Galnefen;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BaseAudioSettings.
    /// </summary>
    class Galnefen_BaseAudioSettings_PropertyBag : ContainerPropertyBag<BaseAudioSettings>
    {
        public Galnefen_BaseAudioSettings_PropertyBag()
        {
            AddProperty(new masterLevel_Property());
            AddProperty(new sfxLevel_Property());
            AddProperty(new musicLevel_Property());
        }

        /// <summary>
        /// Any float, including a negative value or NaN, passes through SetValue unchanged, because
        /// this property applies no range.
        /// </summary>
        class masterLevel_Property : Property<BaseAudioSettings, float>
        {
            public override string Name => "masterLevel";
            public override bool IsReadOnly => false;
            /// <summary>
            /// GetValue returns the float by value, so adjusting the result has no effect until it
            /// is passed back through SetValue.
            /// </summary>
            public override float GetValue(ref BaseAudioSettings container) => container.masterLevel;
            public override void SetValue(ref BaseAudioSettings container, float value) => container.masterLevel = value;
        }

        class sfxLevel_Property : Property<BaseAudioSettings, float>
        {
            public override string Name => "sfxLevel";
            public override bool IsReadOnly => false;
            public override float GetValue(ref BaseAudioSettings container) => container.sfxLevel;
            public override void SetValue(ref BaseAudioSettings container, float value) => container.sfxLevel = value;
        }

        class musicLevel_Property : Property<BaseAudioSettings, float>
        {
            public override string Name => "musicLevel";
            public override bool IsReadOnly => false;
            public override float GetValue(ref BaseAudioSettings container) => container.musicLevel;
            public override void SetValue(ref BaseAudioSettings container, float value) => container.musicLevel = value;
        }
    }
}
