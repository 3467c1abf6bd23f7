/*
 * Lets Unity.Properties visitors reach the three settings groups held by BBSettings: graphics,
 * audio and game. Each property returns or replaces the whole group object. A visitor that
 * descends into game can continue through the BBGameSettings bag to its zoom, shake and fast-mode
 * fields.
 */
using BeastBreaker;
using Galnefen;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSettings.
    /// </summary>
    class BeastBreaker_BBSettings_PropertyBag : ContainerPropertyBag<BBSettings>
    {
        /// <summary>
        /// The order of adding fixes the visit order: graphics, then audio, then game.
        /// </summary>
        public BeastBreaker_BBSettings_PropertyBag()
        {
            AddProperty(new graphics_Property());
            AddProperty(new audio_Property());
            AddProperty(new game_Property());
        }

        /// <summary>
        /// The value is typed as BaseGraphicsSettings, so any graphics settings object of that type
        /// or a subtype can be set here.
        /// </summary>
        class graphics_Property : Property<BBSettings, BaseGraphicsSettings>
        {
            public override string Name => "graphics";
            public override bool IsReadOnly => false;
            public override BaseGraphicsSettings GetValue(ref BBSettings container) => container.graphics;
            public override void SetValue(ref BBSettings container, BaseGraphicsSettings value) => container.graphics = value;
        }

        class audio_Property : Property<BBSettings, BaseAudioSettings>
        {
            public override string Name => "audio";
            public override bool IsReadOnly => false;
            public override BaseAudioSettings GetValue(ref BBSettings container) => container.audio;
            public override void SetValue(ref BBSettings container, BaseAudioSettings value) => container.audio = value;
        }

        class game_Property : Property<BBSettings, BBGameSettings>
        {
            public override string Name => "game";
            public override bool IsReadOnly => false;
            public override BBGameSettings GetValue(ref BBSettings container) => container.game;
            public override void SetValue(ref BBSettings container, BBGameSettings value) => container.game = value;
        }
    }
}
