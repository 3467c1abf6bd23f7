using System.Collections.Generic;
using UnityEngine;
using Galnefen.Attributes;

namespace Galnefen.FX
{
    /// <summary>
    /// Overrides addressed by the base clip's name. Setting an unknown name is ignored, and getting
    /// one returns null.
    /// </summary>
    public class AnimationClipOverrides : List<KeyValuePair<AnimationClip, AnimationClip>>
        {
            public AnimationClipOverrides(int capacity) : base(capacity) { }

            public AnimationClip this[string name]
            {
                // The name match is exact and case-sensitive; the first match wins.
                get { return this.Find(x => x.Key.name.Equals(name)).Value; }
                set
                {
                    int index = this.FindIndex(x => x.Key.name.Equals(name));
                    if (index != -1)
                        this[index] = new KeyValuePair<AnimationClip, AnimationClip>(this[index].Key, value);
                }
            }
        }
    
    
    /// <summary>
    /// The FX Animation Player isn't necessary to use along with an FXEmitter. It's present because it makes
    /// more sense to be able to have one AnimatorOverrideController for each FXEmitter. If we made a giant Animator,
    /// we'd have to have a unique one for each instance of the FXEmitter, but putting it into a prefab means
    /// we can just have a single copy shared by all emitters.
    /// </summary>
    [RequireComponent(typeof(Animator), typeof(FXEmitter))]
    public class FXAnimationPlayer : MonoBehaviour
    {
        [Header("FX")]
        [Cached]
        public Animator animator;
        [Cached]
        public FXEmitter emitter;
        public RuntimeAnimatorController baseController;
        
        // Default Clip is played on Animator Controller Entry
        // It should just be to Idle and Capture Dimensions
        public AnimationClip defaultClip;

        public AnimationClip currentFx { get; private set; }
        public bool isPlayingFx => currentFx != null;
        
        /// <summary>
        /// These must match the clip names inside baseController, or the overrides silently do
        /// nothing.
        /// </summary>
        protected static readonly string FX_CLIP_NAME = "PlaceholderFX";
        protected static readonly string LOOPING_FX_CLIP_NAME = "PlaceholderLoopingFX";
        protected static readonly string DEFAULT_CLIP_NAME = "PlaceholderDefaultClip";
        
        private static readonly int PLAY_HASH = Animator.StringToHash("PlayFX");
        private static readonly int PLAY_LOOPING_HASH = Animator.StringToHash("PlayLoopingFX");
        private static readonly int STOP_HASH = Animator.StringToHash("StopFX");

        private void Reset()
        {
            animator = GetComponent<Animator>();
            emitter = GetComponent<FXEmitter>();
        }

        // Why Awake and not OnEnable? It's used to ensure animations are consistent when an emitter is pooled.
        // For right now this doesn't really do much, just because everything, is, kind of, disabled, but it is in theory
        // what would need to happen in the future. Otherwise pooling breaks.
        private void Awake() => animator.runtimeAnimatorController = baseController;

        /// <summary>
        /// Paired handlers, so the handler is dropped on disable and never added twice.
        /// </summary>
        protected virtual void OnEnable() => emitter.onFxComplete += OnFxComplete;
        protected virtual void OnDisable() => emitter.onFxComplete -= OnFxComplete;

        /// <summary>
        /// Builds a fresh override controller on each call, leaving the shared baseController asset
        /// unmodified.
        /// </summary>
        public void PlayFX(AnimationClip clip)
        {
            emitter.ClearFX();
            
            var animatorOverride = CreateOverride(out AnimationClipOverrides clipOverrides);
            
            clipOverrides[FX_CLIP_NAME] = clip;
            animatorOverride.ApplyOverrides(clipOverrides);
            
            // The trigger is set after the swap so it lands on the new controller.
            animator.runtimeAnimatorController = animatorOverride;
            
            animator.SetTrigger(PLAY_HASH);
            currentFx = clip;
        }

        /// <summary>
        /// Same as PlayFX, but fills the looping slot, which runs until StopFX.
        /// </summary>
        public void PlayLoopingFX(AnimationClip clip)
        {
            emitter.ClearFX();
            
            var animatorOverride = CreateOverride(out AnimationClipOverrides clipOverrides);
            
            clipOverrides[LOOPING_FX_CLIP_NAME] = clip;
            animatorOverride.ApplyOverrides(clipOverrides);

            animator.runtimeAnimatorController = animatorOverride;
            
            animator.SetTrigger(PLAY_LOOPING_HASH);
            currentFx = clip;
        }

        /// <summary>
        /// currentFx clears at once, so isPlayingFx is already false while the stop transition
        /// still plays.
        /// </summary>
        public void StopFX()
        {
            animator.SetTrigger(STOP_HASH);
            currentFx = null;

            // Can't clear previous FX or this won't fade out
        }

        private void OnFxComplete()
        {
            currentFx = null;
        }

        /// <summary>
        /// Lists every override slot of baseController, sized by overridesCount. Slots left null
        /// keep their base clip; the default clip is placed only when set.
        /// </summary>
        private AnimatorOverrideController CreateOverride(out AnimationClipOverrides clipOverrides)
        {
            var overrideController = new AnimatorOverrideController(baseController);

            clipOverrides = new AnimationClipOverrides(overrideController.overridesCount);
            overrideController.GetOverrides(clipOverrides);

            if (defaultClip != null)
            {
                clipOverrides[DEFAULT_CLIP_NAME] = defaultClip;
            }

            return overrideController;
        }
    }
}
