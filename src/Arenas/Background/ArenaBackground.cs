/*
 * Scales this object uniformly so that the background sprite's texture, less 20 in each dimension,
 * covers the main camera's view. The scale is recomputed on enable, on every screen size change,
 * and at fight start if a FightManager exists when the object is enabled. OnDisable removes the
 * same handlers.
 */
using Galnefen;
using UnityEngine;

namespace BeastBreaker.Arenas.Background
{
    public class ArenaBackground : MonoBehaviour
    {
        private const float BACKGROUND_BUFFER = 20f;
    
        public SpriteRenderer backgroundSprite;

        #region Monobehaviour

        private void OnEnable()
        {
            UpdateScale();
            PlatformState.onChangeScreenSize += UpdateScale;
            
            if (VoSingleton<FightManager>.I != null)
            {
                VoSingleton<FightManager>.I.onFightStart += UpdateScale;    
            }
        }

        private void OnDisable()
        {
            PlatformState.onChangeScreenSize -= UpdateScale;
            
            if (VoSingleton<FightManager>.I != null)
            {
                VoSingleton<FightManager>.I.onFightStart -= UpdateScale;    
            }
        }

        #endregion

        private void UpdateScale()
        {
            var spriteW = backgroundSprite.sprite.texture.width - BACKGROUND_BUFFER;
            var spriteH = backgroundSprite.sprite.texture.height - BACKGROUND_BUFFER;

            var cameraSize = Camera.main.orthographicSize;
            var aspect = (float)Screen.width / Screen.height;
            // orthographicSize is half the view height, so it is doubled to measure the full extents.
            var fullHeight = cameraSize * 2f;
            var fullWidth = fullHeight * aspect;

            var findX = fullWidth / spriteW;
            var findY = fullHeight / spriteH;

            // The larger ratio is taken so both dimensions are covered. For example, a 20×10 view
            // and a 1000×1000 texture give 20/980 and 10/980, so the scale is about 0.0204.
            var multiplier = Mathf.Max(findX, findY);
            transform.localScale = Vector3.one * multiplier;
        }
    }
}
