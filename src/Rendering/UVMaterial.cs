/*
 * Pushes the sprite texture, tiling, offset and rotation into the renderer's material property
 * block, in edit mode as well as play mode. It recomputes the tiling from the scale and flip
 * settings each time.
 */
using UnityEngine;
using BeastBreaker.Attributes;

namespace BeastBreaker.Rendering
{
    [ExecuteAlways]
    public class UVMaterial : MonoBehaviour
    {
        #region Scaling

        public bool    uniformScale = true;
        [ShowIfBool("uniformScale")]
        public float   scale        = 1;
        [HideIfBool("uniformScale")]
        public Vector2 tiling       = Vector2.one;

        #endregion

        #region Positioning

        public Vector2 offset   = Vector2.zero;
        [ShowIfBool("uniformScale")]
        public bool    flipX    = false;
        [ShowIfBool("uniformScale")]
        public bool    flipY    = false;
        [Range(-180, 180)]
        public float   rotation = 0;

        #endregion

        public Texture2D texture;

        MaterialPropertyBlock _matBlock;

        public MaterialPropertyBlock matBlock { get {
            if (_matBlock == null) { _matBlock = new MaterialPropertyBlock(); }
            return _matBlock;
        } }

        void Awake()
        {
            UpdateMaterial();
        }

        void Reset()
        {
            UpdateMaterial();
        }

        void OnValidate()
        {
            UpdateMaterial();
        }

        /// <summary>
        /// Uniform mode derives tiling from scale, using 1 - scale as the magnitude and the flips
        /// as signs: scale 0.25 with flipX gives (-0.75, 0.75). Otherwise scale and the flips are
        /// read back from tiling: (-0.5, 2) gives scale 0.5, flipX on and flipY off.
        /// </summary>
        protected void UpdateMath()
        {
            if (uniformScale)
            {
                tiling = new Vector2((1 - scale) * (flipX ? -1 : 1), (1 - scale) * (flipY ? -1 : 1));
                return;
            }
            scale = 1 - Mathf.Abs(tiling.x);
            flipX = tiling.x < 0;
            flipY = tiling.y < 0;
        }

        protected virtual void UpdateMaterial()
        {
            UpdateMath();
            
            var renderer = GetComponent<Renderer>();
            // Without a Renderer the values are still normalised, but nothing is applied.
            if (renderer == null)
            {
                return;
            }

            if (texture != null)
            {
                // When there is no texture, any texture already set in the block stays in place.
                matBlock.SetTexture("Sprite", texture);
            }

            matBlock.SetFloat("SpriteRotation", rotation);
            matBlock.SetVector("SpriteTiling", tiling);
            matBlock.SetVector("SpriteOffset", offset);

            renderer.SetPropertyBlock(matBlock);
        }
    }
}
