/*
 * Removes its GameObject once every listed particle system has stopped emitting and playing,
 * checking each frame.
 */
using UnityEngine;

namespace BeastBreaker {
    public class ParticleSelfDestruct : MonoBehaviour {
        
        public ParticleSystem[] particles;

        /// <summary>
        /// Fills the list from this object and its children when the component is added or reset in
        /// the editor.
        /// </summary>
        void Reset() {
            particles = GetComponentsInChildren<ParticleSystem>();
        }

        void Awake() {
            // An empty list leaves allDone true, so the object is destroyed on its first Update.
            if (particles.Length == 0) {
                Debug.LogWarning("ParticleSelfDestruct '" + name + "' spawned without any particles!", this);
            }
        }

        void Update() {
            bool allDone = true;
            foreach (var p in particles) {
                if (p.isEmitting || p.isPlaying) {
                    allDone = false;
                }
            }

            if (allDone) {
                Destroy(gameObject);
            }
        }
    }
}
