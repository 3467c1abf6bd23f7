/*
 * Settings specific to this game, layered on the base settings. Resetting the whole set also
 * resets the nested game section, which holds zoom, shake and fast-mode values.
 */
using Galnefen;
using UnityEngine.Scripting;
using Unity.Properties;

namespace BeastBreaker
{
    [System.Serializable]
    [GeneratePropertyBag]
    public class BBSettings : BaseSettings
    {
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            game.ResetToDefaults();
        }

        /// <summary>
        /// Preserve keeps this member from being removed by Unity's code stripping.
        /// </summary>
        [Preserve]
        public BBGameSettings game = new BBGameSettings();
    }

    [System.Serializable]
    [GeneratePropertyBag]
    public class BBGameSettings : SettingsState
    {
        [Preserve]
        public float zoomIntensity = 1;

        [Preserve]
        public float shakeIntensity = 1;

        [Preserve]
        public bool fastMode = false;

        public override void ResetToDefaults()
        {
            // These values must stay the same as the field initializers above, so that a reset
            // gives the same result as a new instance.
            zoomIntensity = 1;
            shakeIntensity = 1;
            fastMode = false;
        }
    }
}
