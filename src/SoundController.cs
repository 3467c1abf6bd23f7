/*
 * A singleton, created on first use, that wraps FMOD. It plays one-shot events and records each
 * one with its time, and it sets bus volumes. It keeps at most one music instance and any number
 * of ambience instances, each keyed by its track, and sets parameters on them. Track and parameter
 * enums are turned into FMOD event paths and parameter names through dictionaries filled in by the
 * constructor. The constructor also subscribes to scene transitions, so every tracked instance is
 * stopped when a transition to the main menu begins.
 */
using FMOD.Studio;
using FMODUnity;
using System.Collections.Generic;
using System.Linq;
using UnityAsync;
using UnityEngine;
using static FMODUnity.RuntimeUtils;
using static FMODUnity.RuntimeManager;
using BeastBreaker.Data;

namespace BeastBreaker
{
	public enum SoundBus
	{
		Master,
		Music,
		Sfx,
	}

	public class SoundController
	{
		private static SoundController instance;
		/// <summary>
		/// The controller is a plain class, not a component, so it lives in this static field and
		/// survives scene loads.
		/// </summary>
		public static SoundController I => instance ?? (instance = new SoundController());

		/// <summary>
		/// A key is present from the time PlayMusic creates the instance until StopMusic removes
		/// it.
		/// </summary>
		private readonly Dictionary<MusicTrack, FMOD.Studio.EventInstance> musicInstances = new Dictionary<MusicTrack, FMOD.Studio.EventInstance>();
		private readonly Dictionary<AmbienceTrack, FMOD.Studio.EventInstance> ambienceInstances = new Dictionary<AmbienceTrack, FMOD.Studio.EventInstance>();

		public struct LogEntry
		{
			public string text;
			public float time;
		}

		private readonly List<LogEntry> log = new List<LogEntry>();
		/// <summary>
		/// Reads the log of recently played sounds, in reverse order. i.e. the most recent logs are first.
		/// </summary>
		public IEnumerable<LogEntry> ReadLog()
		{
			for(int i = log.Count - 1; i >= 0; --i)
			{
				yield return log[i];
			}
		}

		private readonly Dictionary<MusicTrack, string> musicEvents;
		private readonly Dictionary<AmbienceTrack, string> ambienceEvents;
		private readonly Dictionary<MusicParameter, string> parameterStrings;

		public bool isAnyMusicPlaying => musicInstances.Count > 0;

		private SoundController()
		{
			// Castle and FinalBoss map to the same event path.
			musicEvents = new Dictionary<MusicTrack, string>()
			{
				[MusicTrack.Forest] = "event:/Music/Forest Music",
				[MusicTrack.HomeBase] = "event:/Music/Home Base Music",
				[MusicTrack.Beach] = "event:/Music/Beach Music",
				[MusicTrack.Castle] = "event:/Music/Final Boss Music",
				[MusicTrack.Desert] = "event:/Music/Desert Music",
				[MusicTrack.Swamp] = "event:/Music/Swamp Music",
				[MusicTrack.Mountain] = "event:/Music/Mountain Music",
				[MusicTrack.FinalBoss] = "event:/Music/Final Boss Music",
				[MusicTrack.MainTheme] = "event:/Music/Main Theme",
				[MusicTrack.LevelBoss] = "event:/Music/Level Boss Music",
				[MusicTrack.OutsideBase] = "event:/Music/Outside Music",
				[MusicTrack.BeachWin] = "event:/Music/Win Lose/Beach Win",
				[MusicTrack.CaveWin] = "event:/Music/Win Lose/Cave Win",
				[MusicTrack.DesertWin] = "event:/Music/Win Lose/Desert Win",
				[MusicTrack.ForestWin] = "event:/Music/Win Lose/Forest Win",
				[MusicTrack.MountainWin] = "event:/Music/Win Lose/Mountain Win",
				[MusicTrack.SwampWin] = "event:/Music/Win Lose/Swamp Win",
				[MusicTrack.CastleWin] = "event:/Music/Win Lose/Castle Win",
				[MusicTrack.LevelBossWin] = "event:/Music/Win Lose/Level Boss Win",
				[MusicTrack.BeachLose] = "event:/Music/Win Lose/Beach Lose",
				[MusicTrack.CaveLose] = "event:/Music/Win Lose/Cave Lose",
				[MusicTrack.DesertLose] = "event:/Music/Win Lose/Desert Lose",
				[MusicTrack.ForestLose] = "event:/Music/Win Lose/Forest Lose",
				[MusicTrack.MountainLose] = "event:/Music/Win Lose/Mountain Lose",
				[MusicTrack.SwampLose] = "event:/Music/Win Lose/Swamp Lose",
				[MusicTrack.CastleLose] = "event:/Music/Win Lose/Castle Lose",
				[MusicTrack.LevelBossLose] = "event:/Music/Win Lose/Level Boss Lose",
				[MusicTrack.Bittersweet] = "event:/Music/Conversations/Bittersweet Conversation",
				[MusicTrack.Cheerful] = "event:/Music/Conversations/Cheerful Conversation",
				[MusicTrack.Determined] = "event:/Music/Conversations/Determined Conversation",
				[MusicTrack.Foreboding] = "event:/Music/Conversations/Foreboding Conversation",
				[MusicTrack.Grumpy] = "event:/Music/Conversations/Grumpy Conversation",
				[MusicTrack.Heartbroken] = "event:/Music/Conversations/Heartbroken Conversation",
				[MusicTrack.Lighthearted] = "event:/Music/Conversations/Lighthearted Conversation",
				[MusicTrack.Serious] = "event:/Music/Conversations/Serious Conversation",
				[MusicTrack.Angry] = "event:/Music/Conversations/Angry Conversation",
				[MusicTrack.Angrier] = "event:/Music/Conversations/Angrier Conversation",
				[MusicTrack.Peaceful] = "event:/Music/Conversations/Peaceful Conversation",
				[MusicTrack.Magical] = "event:/Music/Conversations/Magical Conversation",
				[MusicTrack.Credits] = "event:/Music/Credits Music",
				[MusicTrack.Roguelike_Map] = "event:/Roguelike Prototype/Explore Music",
				[MusicTrack.Roguelike_Battle] = "event:/Music/BBR Combat Music",
				[MusicTrack.Roguelike_Title] = "event:/Music/BBR Title Music",
			};

			ambienceEvents = new Dictionary<AmbienceTrack, string>
			{
				[AmbienceTrack.Forest] = "event:/Ambiences/Forest Explore Ambiences",
				[AmbienceTrack.Beach] = "event:/Ambiences/Beach Explore Ambiences",
				[AmbienceTrack.Castle] = "event:/Ambiences/Castle Explore Ambiences",
				[AmbienceTrack.Desert] = "event:/Ambiences/Desert Explore Ambiences",
				[AmbienceTrack.Mountain] = "event:/Ambiences/Mountain Explore Ambiences",
				[AmbienceTrack.Swamp] = "event:/Ambiences/Swamp Explore Ambiences",
			};
			
			// The four Home parameters get a level number added in SetMusicRoomParameter; for
			// example, HomeCellar at level 2 becomes "Dining 2".
			parameterStrings = new Dictionary<MusicParameter, string>()
			{
				[MusicParameter.BattleArcane] = "Arcane",
				[MusicParameter.BattleShard] = "Shard",
				[MusicParameter.BattleForge] = "Forge",
				[MusicParameter.BattleGrowth] = "Growth",
				[MusicParameter.HomeCellar] = "Dining",
				[MusicParameter.HomeWorkshop] = "Forge Home",
				[MusicParameter.HomeHearth] = "Hearth",
				[MusicParameter.HomeKitchen] = "Kitchen",
			};

			// If BBToolbox.I is null when the controller is first created, no subscription is
			// made, and tracks are not stopped on the way to the main menu while this instance
			// lives.
			if (BBToolbox.I != null)
			{
				BBToolbox.I.sceneTransitioner.onPreTransitionToScene += OnPreTransitionToScene;
			}
		}

		private void OnPreTransitionToScene(SceneID scene)
		{
			if (scene == SceneID.MainMenu)
			{
				StopAllTracks();
			}
		}

		public void PlayOneShot(string eventId)
		{
			// A null or empty ID logs a warning and returns before anything is recorded or played.
			if (string.IsNullOrEmpty(eventId))
			{
				Debug.LogWarning("Tried to play an empty eventID. This can be ignored if the caller has no sound yet.");
				return;
			}

			log.Add(new LogEntry { text = eventId, time = Time.time });
			RuntimeManager.PlayOneShot(eventId);
		}

		public void PlayOneShot(string eventId, string parameterId, float parameterValue)
		{
			if (string.IsNullOrEmpty(eventId))
			{
				Debug.LogWarning("Tried to play an empty eventID. This can be ignored if the caller has no sound yet.");
				return;
			}
			
			log.Add(new LogEntry { text = eventId, time = Time.time });
			// This overload creates its own instance so it can set a parameter before starting. It
			// places the instance at the world origin, starts it, then releases it, so FMOD frees
			// it once it has finished playing.
			FMOD.Studio.EventInstance instance = RuntimeManager.CreateInstance(RuntimeManager.PathToGUID(eventId));
			instance.set3DAttributes(To3DAttributes(Vector3.zero));
			// Passing false means the parameter moves at its seek speed instead of jumping
			// straight to the value.
			instance.setParameterByName(parameterId, parameterValue, false);
			instance.start();
			instance.release();
		}

		public void SetVolume(SoundBus bus, float volume)
		{
			string path = GetBusPath(bus);
			// GetBusPath throws for a bus value that has no path.
			RuntimeManager.GetBus(path).setVolume(volume);
		}

		public void StopAllTracks()
		{
			// The keys are copied first because StopMusic removes entries, which would break a
			// live enumeration.
			foreach (var music in musicInstances.Keys.ToArray())
			{
				StopMusic(music);
			}
			foreach (var ambience in ambienceInstances.Keys.ToArray())
			{
				StopAmbience(ambience);
			}
		}

		private string GetBusPath(SoundBus bus)
		{
			switch (bus)
			{
				// "bus:/" is the path of FMOD's master bus.
				case SoundBus.Master: return "bus:/";
				case SoundBus.Music: return "bus:/Music";
				case SoundBus.Sfx: return "bus:/SFX";
				default: throw new System.NotImplementedException($"SoundBus.{bus} isn't setup!");
			}
		}
		
		public void PlayMusic(MusicTrack track)
		{
			bool found = false;
			
			// The pairs are copied for the same reason: StopMusic removes entries during the loop.
			var list = new List<KeyValuePair<MusicTrack, FMOD.Studio.EventInstance>>();
			foreach (var instance in musicInstances)
			{
				list.Add(instance);
			}

			// Every tracked track other than the requested one is stopped. For example, if Forest
			// is playing and Beach is requested, Forest is faded out and removed, then Beach is
			// created and started.
			foreach (var instance in list)
			{
				if (instance.Key == track)
				{
					instance.Value.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
					// Only the PLAYING state counts as found; in any other state the existing
					// instance is started again below.
					found = state == FMOD.Studio.PLAYBACK_STATE.PLAYING;
					continue;
				}

				StopMusic(instance.Key);
			}

			if (found)
				return;
			
			if (musicInstances.ContainsKey(track))
			{
				musicInstances[track].start();
			}
			else
			{
				// A track with no entry in musicEvents, such as None, throws KeyNotFoundException
				// here.
				FMOD.Studio.EventInstance instance = RuntimeManager.CreateInstance(musicEvents[track]);
				instance.start();
				musicInstances.Add(track, instance);
			}
		}

		/// <summary>
		/// PlayMusic keeps one track at a time, so this is the tracked one, or None.
		/// </summary>
		public MusicTrack GetCurrentMusicTrack() => musicInstances.Count > 0 ? musicInstances.Keys.First() : MusicTrack.None;

		public void StopMusic(MusicTrack track)
		{
			if(!musicInstances.TryGetValue(track, out var instance))
				return;
			
			// The instance fades out and is released, and its entry is removed right away, so a
			// later PlayMusic for the same track creates a new instance.
			instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			instance.release();
			musicInstances.Remove(track);
		}

		/// <summary>
		/// Because this is async void, callers cannot await it. It moves the volume by at most
		/// Time.deltaTime each frame until it reaches the target, so a change from 1 to 0.5 takes
		/// about half a second.
		/// </summary>
		public async void SetMusicVolumeSmooth(MusicTrack track, float volume)
		{
			if (musicInstances.TryGetValue(track, out var instance))
			{
				instance.getVolume(out var currentVolume);

				while (instance.isValid() && (volume > currentVolume && currentVolume < volume) || (volume < currentVolume && currentVolume > volume))
				{
					currentVolume = Mathf.MoveTowards(currentVolume, volume, Time.deltaTime);
					instance.setVolume(currentVolume);
					await Await.NextUpdate();
				}
			}
		}

		public void SetMusicParameter(MusicTrack track, string parameterId, float value)
		{
			// A track that is not tracked is ignored without any message.
			if (musicInstances.TryGetValue(track, out var instance))
			{
				instance.setParameterByName(parameterId, value);
			}
		}

		public void SetMusicParameter(MusicTrack track, MusicParameter parameter, float value)
		{
			// A parameter with no entry in parameterStrings throws KeyNotFoundException.
			SetMusicParameter(track, parameterStrings[parameter], value);
		}

		public void SetMusicRoomParameter(MusicParameter parameter, int level, float value)
		{
			string parameterString = parameterStrings[parameter];
			// The Home parameters exist once per level, so the level is added to the name; for
			// example, HomeKitchen at level 3 sets "Kitchen 3". Battle parameters ignore the
			// level.
			if (parameter == MusicParameter.HomeCellar ||
				parameter == MusicParameter.HomeHearth ||
				parameter == MusicParameter.HomeKitchen ||
				parameter == MusicParameter.HomeWorkshop)
			{
				parameterString = $"{parameterString} {level}";
			}

			// This has an effect only while HomeBase is the tracked music.
			SetMusicParameter(MusicTrack.HomeBase, parameterString, value);
		}

		public void PlayAmbience(AmbienceTrack track)
		{
			// An ambience that is already tracked is not restarted. Unlike music, starting one
			// ambience leaves the others playing.
			if (ambienceInstances.ContainsKey(track))
			{
				return;
			}
			FMOD.Studio.EventInstance instance = RuntimeManager.CreateInstance(ambienceEvents[track]);
			instance.start();
			ambienceInstances.Add(track, instance);
		}

		public void StopAmbience(AmbienceTrack track)
		{
			if (!ambienceInstances.TryGetValue(track, out var instance))
				return;
			
			instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			// The instance fades out and its entry is removed, so PlayAmbience can create a new
			// instance later.
			ambienceInstances.Remove(track);
		}

		public void SetAmbienceParameter(AmbienceTrack track, AmbienceParameter parameter, float value)
		{
			if (ambienceInstances.TryGetValue(track, out var instance))
			{
				string parameterString;
				// Only two parameters are mapped; any other parameter throws, but only when the
				// track is tracked.
				switch (parameter)
				{
					case AmbienceParameter.TowerClimb: parameterString = "Climb"; break;
					case AmbienceParameter.Settlement: parameterString = "Settlement"; break;
					default: throw new System.NotImplementedException($"Ambience parameter {parameter} is not setup");

				}
				instance.setParameterByName(parameterString, value);
			}
		}
	}
}
