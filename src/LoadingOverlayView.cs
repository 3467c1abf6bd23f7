using System.Threading.Tasks;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker
{
    /// <summary>
    /// Fades every child SpriteRenderer together; the alpha is only set through SetAlpha.
    /// </summary>
    public class LoadingOverlayView : OpenCloseView
    {
        /************  FIELDS AND PROPERTIES  ************/
        
        /// <summary>
        /// Time to take to show the sprite.
        /// </summary>
        public float showTime = 0.25f;

        /// <summary>
        /// Time to take to hide the sprite.
        /// </summary>
        public float hideTime = 0.25f;

        /// <summary>
        /// Time to wait once the sprite is done hiding before returning.
        /// </summary>
        public float postHideTime = 0.25f;

        /// <summary>
        /// List of all sprites used in the loading overlay.
        /// </summary>
        private SpriteRenderer[] loadingSprites;
        
        /************  PRIVATE METHODS ************/
        
        /// <summary>
        /// Execute setup for this component.
        /// </summary>
        protected override void Awake()
        {
	        base.Awake();
	        // Sprite children are cached once, so sprites added later are not faded.
	        loadingSprites = GetComponentsInChildren<SpriteRenderer>();
	        // Start fully transparent so the overlay is invisible until shown.
	        SetAlpha(0f);
        }

        /// <summary>
        /// Set the alpha of the sprites to a provided value.
        /// </summary>
        ///
        /// <param name="p">alpha value between 0 and 1</param>
        private void SetAlpha(float p)
        {
	        foreach (var sprite in loadingSprites)
	        {
		        sprite.color = sprite.color.HardAlpha(p);
	        }
        }

        /************  PUBLIC METHODS  ************/
        
        /// <summary>
        /// Show all loading graphics.
        /// </summary>
        public async Task ShowLoadingSprite()
        {
            // The tween always starts from 0 and not from the current alpha, so showing mid-fade
            // snaps the overlay to clear first.
            var alpha = 0f;
            await new WaitForTween(DOTween.To(() => alpha, SetAlpha, 1f, showTime).SetEase(Ease.InSine));
        }

        /// <summary>
        /// Hide all loading graphics.
        /// </summary>
        public async Task HideLoadingSprite()
        {
            // Always starts from fully opaque. The extra wait after the fade gives callers a
            // settle delay before continuing.
            var alpha = 1f;
            await new WaitForTween(DOTween.To(() => alpha, SetAlpha, 0f, hideTime).SetEase(Ease.OutSine));
            await Await.Seconds(postHideTime);
        }
    }
}
