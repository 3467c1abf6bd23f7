/*
 * Animator state behaviour that sends one completion message to the animated object per entry into
 * the state, once normalized time reaches one. It checks both while the state updates and as it
 * exits, and logs the clip name.
 */
using UnityEngine;

namespace BeastBreaker
{
    /// <summary>
    /// Sends a "Signal_OnAnimationComplete" to its object when the animation ends.
    /// </summary>
    public class SignalAnimationComplete : StateMachineBehaviour
    {
        /// <summary>
        /// Reset on every entry. A looping clip signals only on its first pass, because normalized
        /// time keeps rising past one without re-entry.
        /// </summary>
        bool signaled;
    
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            signaled = false;
        }
        
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!signaled && stateInfo.normalizedTime >= 1)
            {
                Signal(animator, layerIndex);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Catches a completion that no update saw before the state was left.
            if (!signaled && stateInfo.normalizedTime >= 1)
            {
                Signal(animator, layerIndex);
            }
        }

        void Signal(Animator animator, int layerIndex)
        {
            if (animator == null)
            {
                Logger.Log("Animation complete, but animator is null.", LogFilter.Animation, animator);
                return;
            }

            string animationName = "Animation_Name_Not_Found";

            // Indexing the clip info throws if the list is empty, for example when no clip is
            // playing; the placeholder name is then kept.
            try
            {
                animationName = animator.GetCurrentAnimatorClipInfo(layerIndex)[0].clip.name;
            }
            catch
            {
                // ignored
            }
            
            Logger.Log($"{animator.name}: Animation Complete ({animationName})", LogFilter.Animation, animator);
            // SendMessage calls a method with this name on every component of the object; signaled
            // is set only after the message goes out.
            animator.gameObject.SendMessage("Signal_OnAnimationComplete");
            signaled = true;
        }
    }
}
