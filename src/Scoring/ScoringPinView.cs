/*
 * A pin animation stepped by Advance calls and signal methods. Resolve activates it and waits on
 * flags: with flyAway it waits for the second Advance, then triggers FlyAway; otherwise it waits
 * only for readyToFinish.
 */
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Scoring {
    public class ScoringPinView : MonoBehaviour {
        public bool isPlaying { get; private set; }
        
        public Animator animator;
        public GameObject flash;
        [FMODUnity.EventRef] public string flashEvent;
        bool readyToFinish, didFinish;
        
        public async Task Resolve(bool flyAway = true) {
            isPlaying = true;
            gameObject.SetActive(true);
            
            if (flyAway) {
                await Await.Until(() => didFinish);
                animator.SetTrigger("FlyAway");
            } else {
                await Await.Until(() => readyToFinish);
            }
        }

        public void Advance() {
            // The first call triggers Skip and marks the pin ready; a later call finishes it.
            if (!readyToFinish) {
                animator.SetTrigger("Skip");
                readyToFinish = true;
            } else {
                didFinish = true;
                isPlaying = false;
            }
        }

        public void Signal_PlayFlash() {
            flash.gameObject.SetActive(true);
            SoundController.I.PlayOneShot(flashEvent);
        }

        /// <summary>
        /// Sets the same flag as the first Advance, so the next Advance finishes the pin.
        /// </summary>
        public void Signal_OnAnimationComplete() {
            readyToFinish = true;
        }
    }
}
