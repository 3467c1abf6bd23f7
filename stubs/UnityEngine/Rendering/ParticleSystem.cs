// Stand-in for the Unity engine: ParticleSystem, kept as a timeline in game time (nothing is simulated or drawn): Play emits for
// main.duration seconds (until stopped while looping), and the particles emitted live 5 seconds (Unity's default start lifetime).
using System.Linq;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        const float RateOverTime = 10f, StartLifetime = 5f;   // Unity's defaults: particles per second, seconds each lives

        bool loop = true, paused, emissionEnabled = true;
        float duration = 5f;
        // Emission runs from emitStart to emitEnd (infinite while looping); particles before clearedAt are gone.
        // Emission switched off at disabledAt ends what is emitted then.
        float emitStart = float.NegativeInfinity, emitEnd = float.NegativeInfinity, clearedAt = float.NegativeInfinity, pausedAt, disabledAt = float.PositiveInfinity;

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get => system.duration; set => system.duration = value; }

            /// <summary>Turned off while emitting, the system finishes its current cycle.</summary>
            public bool loop
            {
                get => system.loop;
                set
                {
                    ParticleSystem s = system;
                    if (s.loop != value && s.now < s.emitEnd)
                        s.emitEnd = value ? float.PositiveInfinity : s.emitStart + Mathf.Max(1f, Mathf.Ceil((s.now - s.emitStart) / s.duration)) * s.duration;
                    s.loop = value;
                }
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            /// <summary>Off, the particles out live on; on again within the emission time, emitting resumes from now.</summary>
            public bool enabled
            {
                get => system.emissionEnabled;
                set
                {
                    ParticleSystem s = system;
                    if (value && !s.emissionEnabled && s.now < s.emitEnd) s.emitStart = s.now;
                    if (!value && s.emissionEnabled && s.now < s.emitEnd) s.disabledAt = s.now;
                    s.emissionEnabled = value;
                }
            }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        float now => paused ? pausedAt : Time.time;
        float emittedUntil => Mathf.Min(Mathf.Min(emitEnd, emissionEnabled ? float.PositiveInfinity : disabledAt), now);

        public bool isEmitting => !paused && emissionEnabled && now >= emitStart && now < emitEnd;
        public int particleCount
        {
            get
            {
                float from = Mathf.Max(Mathf.Max(emitStart, now - StartLifetime), clearedAt), to = emittedUntil;
                return to > from ? Mathf.CeilToInt((to - from) * RateOverTime) : 0;
            }
        }
        public bool isPlaying => !paused && (isEmitting || particleCount > 0);
        public bool IsAlive() => Systems(true).Any(s => s.isEmitting || s.particleCount > 0);

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        void Resume()
        {
            if (!paused) return;
            float by = Time.time - pausedAt;
            emitStart += by; emitEnd += by; clearedAt += by; disabledAt += by;
            paused = false;
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem s in Systems(withChildren))
            {
                s.Resume();
                if (s.now < s.emitEnd) continue;
                s.emitStart = Time.time;
                s.emitEnd = s.loop ? float.PositiveInfinity : Time.time + s.duration;
                s.disabledAt = float.PositiveInfinity;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem s in Systems(true))
            {
                s.Resume();
                s.emitEnd = Mathf.Min(s.emitEnd, Time.time);
            }
        }

        public void Pause()
        {
            foreach (ParticleSystem s in Systems(true))
                if (!s.paused) { s.paused = true; s.pausedAt = Time.time; }
        }

        public void Clear()
        {
            foreach (ParticleSystem s in Systems(true)) s.clearedAt = s.now;
        }

        // Systems start playing when they come alive, as with Unity's default playOnAwake.
        void Awake() => Play(false);
    }
}
