/*
 * Moves a group of beast parts together as one bone. Awake records the rest local position of each
 * direct child that is not itself a bone. While the beast is idle, Update offsets all of them by a
 * wave-driven hover plus a bump offset that decays each frame. Die and Bump recurse through
 * linkedBones, with Bump weakened by 0.8 at each step. Regenerate re-registers this bone's scales
 * and barriers with the parent beast, along with its linked bones' cores, while Die removes those
 * cores from the beast's destroyedCores.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Parts;
using UnityEngine;
using UnityEngine.Events;
using Galnefen;

namespace BeastBreaker.Beasts
{
    [SelectionBase]
    public class BeastBone : MonoBehaviour
    {
        /// <summary>
        /// Size of the hover offset on each axis, and the rate at which time advances the hover
        /// waves.
        /// </summary>
        private const float HOVER_DIST = 3f;
        private const float HOVER_SPEED = 3f;
        /// <summary>
        /// Multiplier turning a bump direction into a world-space offset.
        /// </summary>
        private const float BUMP_DIST = 150;
        private const float UNBUMP_SNAP = 5;

        public Beast beast { get; private set; }
        [Tooltip("Bones that will die when this bone dies")]
        public List<BeastBone> linkedBones;
        
        public bool isAlive => !didDie;
        public bool didDie {
            get;
            private set;
        }

        /// <summary>
        /// World-space bump offset; Update converts it to the parent's local space and eases it
        /// toward zero.
        /// </summary>
        private Vector2 bumpDir = Vector2.zero;

        private Dictionary<Transform, Vector3> partPositions;
        private float randomSeed;
        
        private void Awake() {
            beast = GetComponentInParent<Beast>();
            // A random phase so bones on the same beast do not hover in step.
            randomSeed = UnityEngine.Random.Range(0f, 1000f);

            partPositions = new();
            foreach(Transform child in transform) {
                // Iterating a Transform visits only its direct children; child bones are skipped
                // because they move their own parts.
                if(child.GetComponent<BeastBone>() == null) {
                    partPositions[child] = child.localPosition;
                }
            }
        }

        public async Task Die(Records.DeathRecord record) {
            foreach(var bone in linkedBones) {
                // Self-links are skipped so a bone does not recurse into itself.
                if(bone == this) continue;
                // Each linked bone is awaited in list order before its cores, including those in
                // its descendants, are removed from destroyedCores.
                await bone.Die(record);

                ExecuteOnChildComponents<BeastCore>(bone, core => {
                    beast.destroyedCores.Remove(core);
                });
            }
        }

        public void Regenerate()
        {
            var beast = GetComponentInParent<Beast>();
            // Add all scales back to the beast
            ExecuteOnChildComponents<Entity>(this, entity=>{
                if(entity.TryGetComponent<BeastScale>(out var scale)) {
                    beast.allScales.Add(scale);
                    beast.poppedScales.Add(scale);
                }
            });

            // Set the barriers back to being visible
            ExecuteOnChildComponents<BeastBarrier>(this, barrier=>{
                barrier.Show();
            });

            // Add all cores back to the beast's destroyed list
            foreach(var linkedBone in linkedBones) {
                ExecuteOnChildComponents<BeastCore>(linkedBone, core =>
                {
                    beast.destroyedCores.Add(core);
                });
            }
        }

        public void Update() {
            // Outside Idle, parts keep whatever offset they last had.
            if (beast.state != Beast.State.Idle) {
                return;
            }
            Vector2 up = new Vector2(VoHelp.SinWave(randomSeed + Time.time * HOVER_SPEED) * HOVER_DIST, VoHelp.CosWave(randomSeed + Time.time * HOVER_SPEED) * HOVER_DIST);
            // The world-space bump is turned into the parent's local direction before it is added
            // to local positions.
            up += (Vector2)transform.parent.InverseTransformDirection(bumpDir);
            foreach(KeyValuePair<Transform, Vector3> kvp in partPositions) {
                kvp.Key.localPosition = kvp.Value + (Vector3)up;
            }
            
            // At 60 fps the factor is 5/60 ≈ 0.083, so each frame keeps about 92% of the bump.
            bumpDir = Vector2.Lerp(bumpDir, Vector2.zero, Time.deltaTime * 5);
        }

        /// <summary>
        /// Resets all parts that might have been bumped back to their starting positions
        /// </summary>
        public void ResetPositions() {
            foreach(KeyValuePair<Transform, Vector3> kvp in partPositions) {
                kvp.Key.localPosition = kvp.Value;
            }
        }

        public void Bump(Vector2 dir) {
            // Example: dir (1,0) gives a bump of (150,0); a linked bone gets (0.8,0) and moves
            // 120, and its own linked bones get 96.
            bumpDir = dir * BUMP_DIST;

            // Tell children to bump
            foreach(var child in linkedBones) {
                if(child != this) {
                    child.Bump(dir * .8f);
                }
            }
        }

        // CHILD METHODS

        /// <summary>
        /// Iterates through all components on this child and its descendants of type and executes the given function
        /// </summary>
        void ExecuteOnChildComponents<T>(MonoBehaviour target, Action<T> func) where T : Component {
            // GetComponentsInChildren includes the target itself and, by default, skips inactive
            // objects.
            foreach(var component in target.GetComponentsInChildren<T>()) {
                func(component);
            }
        }

        public void OnDrawGizmos() {
            
            
            var beast = GetComponentInParent<Beast>();            
            // Pivots are drawn only when the parent beast's showBonePivots is on.
            if(beast != null && beast.showBonePivots) {
                Gizmos.color = new Color(.85f, .3f, 1f, 1);
                Gizmos.DrawSphere(transform.position, 20f);
            }
        }
    }
}
