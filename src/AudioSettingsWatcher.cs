/*
 * While the component is enabled, passes the values of three sliders to the Master, Music and Sfx
 * volume buses of the sound controller. Changing the sfx slider also plays the configured sound
 * effect, so the player hears the new level.
 */
using FMODUnity;
using UnityEngine;
using Galnefen;

namespace BeastBreaker
{
	public class AudioSettingsWatcher : MonoBehaviour
	{
		public SliderToggleButton masterSlider;
		public SliderToggleButton musicSlider;
		public SliderToggleButton sfxSlider;

		[EventRef]
		public string soundEffect;

		private void OnEnable()
		{
			masterSlider.onNewValue += OnMasterUpdated;
			musicSlider.onNewValue += OnMusicUpdated;
			sfxSlider.onNewValue += OnSfxUpdated;
		}

		private void OnDisable()
		{
			// The handlers are removed here to match OnEnable, so disabling and enabling the
			// component again does not register each handler twice.
			masterSlider.onNewValue -= OnMasterUpdated;
			musicSlider.onNewValue -= OnMusicUpdated;
			sfxSlider.onNewValue -= OnSfxUpdated;
		}

		private void OnMasterUpdated(float value)
		{
			SoundController.I.SetVolume(SoundBus.Master, value);
		}

		private void OnMusicUpdated(float value)
		{
			SoundController.I.SetVolume(SoundBus.Music, value);
		}

		private void OnSfxUpdated(float value)
		{
			SoundController.I.SetVolume(SoundBus.Sfx, value);
			// The sound plays after the volume has been set, so it is heard at the new level.
			SoundController.I.PlayOneShot(soundEffect);
		}
	}
}
