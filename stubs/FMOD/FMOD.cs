// Stand-in for FMOD for Unity (FMODUnity, FMOD.Studio, FMOD): no sound is played; event instances and buses keep the state they are given, and every started event is recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public struct GUID
    {
        public Guid value;
        public GUID(Guid value) { this.value = value; }
        public override string ToString() => value.ToString("B");
    }

    public struct VECTOR
    {
        public float x, y, z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position, forward, up;
    }

    /// <summary>FMOD's debug settings; nothing of it is called.</summary>
    public static class Debug { }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, STOPPED }
    public enum STOP_MODE { ALLOWFADEOUT }

    /// <summary>A handle to an event instance; copies share the same instance.</summary>
    public struct EventInstance
    {
        internal sealed class State
        {
            public string path;
            public PLAYBACK_STATE playbackState = PLAYBACK_STATE.STOPPED;
            public bool released;
            public float volume = 1f;
            public ATTRIBUTES_3D attributes;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        }

        internal State state;
        internal EventInstance(string path) { state = new State { path = path }; }

        public bool isValid() => state != null && !(state.released && state.playbackState == PLAYBACK_STATE.STOPPED);

        public void start()
        {
            if (!isValid()) return;
            state.playbackState = PLAYBACK_STATE.PLAYING;
            FMODUnity.RuntimeManager.playedEvents.Add(state.path);
        }

        /// <summary>
        /// The mode is ignored and the state turns STOPPED at once, where FMOD with ALLOWFADEOUT
        /// first fades the event out.
        /// </summary>
        public void stop(STOP_MODE mode)
        {
            if (isValid()) state.playbackState = PLAYBACK_STATE.STOPPED;
        }

        /// <summary>The instance is freed once it is stopped (at once if it is not playing).</summary>
        public void release()
        {
            if (state != null) state.released = true;
        }

        public void getPlaybackState(out PLAYBACK_STATE playbackState) => playbackState = isValid() ? state.playbackState : PLAYBACK_STATE.STOPPED;
        public void setVolume(float volume) { if (isValid()) state.volume = volume; }
        public void getVolume(out float volume) => volume = isValid() ? state.volume : 0f;
        public void set3DAttributes(ATTRIBUTES_3D attributes) { if (isValid()) state.attributes = attributes; }
        /// <summary>
        /// Any name is stored here, where FMOD rejects a parameter name the event does not define.
        /// </summary>
        public void setParameterByName(string name, float value, bool ignoreseekspeed = false) { if (isValid()) state.parameters[name] = value; }
        public void getParameterByName(string name, out float value) => value = isValid() && state.parameters.TryGetValue(name, out float set) ? set : 0f;
    }

    /// <summary>A handle to a mixer bus; copies share the same bus.</summary>
    public struct Bus
    {
        internal sealed class State { public float volume = 1f; }
        internal State state;

        public void setVolume(float volume) => state.volume = volume;
        public void getVolume(out float volume) => volume = state.volume;
    }
}

namespace FMODUnity
{
    /// <summary>Marks a string field as holding an FMOD event path.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        static readonly Dictionary<string, FMOD.GUID> guids = new Dictionary<string, FMOD.GUID>();
        static readonly Dictionary<Guid, string> paths = new Dictionary<Guid, string>();
        static readonly Dictionary<string, FMOD.Studio.Bus> buses = new Dictionary<string, FMOD.Studio.Bus>();

        /// <summary>The path of every event started, oldest first (the stand-in for hearing it).</summary>
        public static readonly List<string> playedEvents = new List<string>();

        /// <summary>
        /// Any path gets a new random GUID on first use, where FMOD looks it up in the loaded banks
        /// and throws for one it lacks.
        /// </summary>
        public static FMOD.GUID PathToGUID(string path)
        {
            if (!guids.TryGetValue(path, out FMOD.GUID guid))
            {
                guid = new FMOD.GUID(Guid.NewGuid());
                guids.Add(path, guid);
                paths.Add(guid.value, path);
            }
            return guid;
        }

        public static FMOD.Studio.EventInstance CreateInstance(string path) => new FMOD.Studio.EventInstance(path);
        public static FMOD.Studio.EventInstance CreateInstance(FMOD.GUID guid) => new FMOD.Studio.EventInstance(paths.TryGetValue(guid.value, out string path) ? path : guid.ToString());

        public static void PlayOneShot(string path)
        {
            FMOD.Studio.EventInstance instance = CreateInstance(path);
            instance.start();
            instance.release();
        }

        /// <summary>
        /// Any path makes a new bus at volume 1, where FMOD throws for a bus its banks do not hold.
        /// </summary>
        public static FMOD.Studio.Bus GetBus(string path)
        {
            if (!buses.TryGetValue(path, out FMOD.Studio.Bus bus))
                buses.Add(path, bus = new FMOD.Studio.Bus { state = new FMOD.Studio.Bus.State() });
            return bus;
        }
    }

    public static class RuntimeUtils
    {
        static FMOD.VECTOR ToFMODVector(Vector3 vec) => new FMOD.VECTOR { x = vec.x, y = vec.y, z = vec.z };

        public static FMOD.ATTRIBUTES_3D To3DAttributes(Vector3 pos) => new FMOD.ATTRIBUTES_3D
        {
            position = ToFMODVector(pos),
            forward = ToFMODVector(Vector3.forward),
            up = ToFMODVector(Vector3.up),
        };
    }
}
