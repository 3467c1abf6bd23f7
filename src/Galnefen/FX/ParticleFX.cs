/*
 * Describes how a particle effect spawned by FXEmitter is parented, rotated and looped. Once
 * destroyWhenDone is set, it destroys its own GameObject as soon as none of its particle systems
 * is still emitting or playing.
 */
using Galnefen.Attributes;
using UnityEngine;

namespace Galnefen.FX
{
    public class ParticleFX : MonoBehaviour
    {
        public ParticleSystem[] allSystems { get; private set; }

        [Cached]
        public ParticleSystem particleSystem;
        public SpawnParent spawnParent;
        public SpawnRotation spawnRotation;
        public LoopingBehavior loopingBehavior;

        public bool destroyWhenDone { get; set; }

        private void Awake()
        {
            // Collects the systems on this object and its children; Update polls them and
            // FXEmitter uses them to switch off looping.
            allSystems = GetComponentsInChildren<ParticleSystem>();
        }

        private void Update()
        {
            if (destroyWhenDone)
            {
                bool makeDestroyed = true;
                foreach (ParticleSystem system in allSystems)
                {
                    // A single active system keeps the whole effect alive.
                    if (system.isEmitting || system.isPlaying)
                    {
                        makeDestroyed = false;
                    }
                }
                if (makeDestroyed)
                {
                    Destroy(gameObject);
                }

            }
        }

        public enum SpawnParent
        {
            Local,
            World
        }

        public enum SpawnRotation
        {
            NoRotation,
            MatchEmitter
        }

        public enum LoopingBehavior
        {
            FireAndForget,
            LoopUntilStop
        }

    }
}
