/*
 * Pushes audio settings to the sound controller's master, music and SFX buses each time the
 * settings controller reports a changed state. The levels are read from the category stored under
 * categoryKey.
 */
using UnityEngine;
using Galnefen.Attributes;
using BeastBreaker;

namespace Galnefen
{
    public class AudioSettingsController : MonoBehaviour
    {
        [Cached] public SettingsController settingsController;

        [SerializeField] public string categoryKey = "audio";

 
        private void OnEnable()
        {
            // settingsController must be set by the time this runs. OnDisable removes the same
            // handler, so a disabled component stops reacting.
            settingsController.onChangedState += OnSettingsUpdated;
        }

        private void OnDisable()
        {
            settingsController.onChangedState -= OnSettingsUpdated;
        }

        private void OnSettingsUpdated(SettingsState settings)
        {
            var audioSettings = settings.GetObject<BaseAudioSettings>(categoryKey);
            BeastBreaker.SoundController.I.SetVolume(SoundBus.Master, audioSettings.masterLevel);
            BeastBreaker.SoundController.I.SetVolume(SoundBus.Music, audioSettings.musicLevel);
            BeastBreaker.SoundController.I.SetVolume(SoundBus.Sfx, audioSettings.sfxLevel);

        }
    }
}
