/*
 * Maps a tile's texture onto its inner mesh relative to a shared centre point, and drives additive
 * colour flashes and glows through a material property block. Outside play mode it recomputes the
 * UVs every frame, so scene edits show at once. In play mode the component disables itself in
 * Start and waits for the fight manager's fight-start event; that event re-enables it, which runs
 * OnEnable and rebuilds the UVs. Flash, Glow and ClearFlash share one property block and one
 * animation counter, so the latest call wins.
 */
using UnityEngine;
using System.Collections;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Resources;
using Galnefen;
using BeastBreaker.Audio;
using BeastBreaker.Attributes;

namespace BeastBreaker.Rendering
{
    [ExecuteAlways]
    [DisallowMultipleComponent]
    public class BeastShaders : MonoBehaviour
    {
        #region Scaling

        [Header("Scaling")]
        public bool    uniformScale = true;
        
        [ShowIfBool("uniformScale")]
        public float   scale        = 1;
        
        [HideIfBool("uniformScale")]
        public Vector2 tiling       = Vector2.one;

        #endregion

        #region Positioning

        public bool  flipX    = false;
        public bool  flipY    = false;
        [Header("Positioning")]
        public float offsetX  = 0;
        public float offsetY  = 0;
        public float rotation = 0;

        #endregion

        static readonly int Texture    = Shader.PropertyToID("_Texture");
        static readonly int AddColor   = Shader.PropertyToID("_AddColor");
        static readonly int Alpha      = Shader.PropertyToID("Alpha");

        /// <summary>
        /// When there is a parent, its position is used, so sibling tiles under the same parent
        /// share one reference point and their textures line up.
        /// </summary>
        public Vector3                     effectCenter => transform.parent != null ? transform.parent.position : transform.position;
        public Vector2                     offset { get => new Vector2(offsetX, offsetY); set { offsetX=value.x; offsetY=value.y; } }
        /// <summary>
        /// Created on first use and then reused, so colours set by one call stay in the block for
        /// the next.
        /// </summary>
        public MaterialPropertyBlock       matBlock { get {
            if (_matBlock == null) { _matBlock = new MaterialPropertyBlock(); }
            return _matBlock;
        } }
        MaterialPropertyBlock _matBlock;
        public Renderer                    innerRenderer { get {
            if (_innerRenderer == null)
			{
				var tile = GetComponent<Tile>();
				if (tile != null)
				{
					var innerTile = tile.innerTile;
					if (innerTile != null)
					{
						_innerRenderer = innerTile.GetComponent<MeshRenderer>();
					}
				}
			}
            return _innerRenderer;
        } }
        Renderer _innerRenderer;
        public MeshGenerator               innerGenerator { get {
            if (_innerGenerator == null)
			{
				var tile = GetComponent<Tile>();
				if (tile != null)
				{
					_innerGenerator = tile.innerTile;
				}
			}
            return _innerGenerator;
        } }
        MeshGenerator _innerGenerator;
		BeastTileAppearance                tileAppearance { get {
				if (_tileApperance == null)
				{
					_tileApperance = GetComponent<BeastTileAppearance>();
				}
				return _tileApperance;
			} }
		BeastTileAppearance                 _tileApperance;
		int animId;

		TileData tileData;
		Beast    beast;

		void Start()
		{
			if (!Application.isPlaying)
			{
				beast = GetComponentInParent<Beast>();
				return;
			}

            // Outside Editor:
			VoSingleton<FightManager>.I.onFightStart += OnFightStart;
			// Unity calls OnEnable before Start, so the UVs have already been built once;
			// disabling here keeps the component idle until the fight starts.
			enabled = false;

			tileData = GetComponent<TileData>();
		}

		void OnDestroy()
		{
			if (!Application.isPlaying)
            {
                return;
            }

			if (VoSingleton<FightManager>.I != null)
			{
				VoSingleton<FightManager>.I.onFightStart -= OnFightStart;
			}
		}

		void OnEnable()
		{
			if (!Application.isPlaying)
            {
                return;
            }

			UpdateUVs();
		}

		void Update()
		{
			// Keep editor up to date
			if (!Application.isPlaying)
			{
				UpdateUVs();
			}
		}
		
		async Task OnFightStart()
		{
			beast = VoSingleton<FightManager>.I.beast;
			enabled = true;
		}

		/// <summary>
		/// Keeps scale and tiling consistent. In uniform mode scale is clamped to zero or more and
		/// copied to both axes; otherwise each tiling axis is clamped and scale follows the x axis.
		/// </summary>
		public void UpdateScale()
		{
			if (uniformScale)
			{
				scale = Mathf.Max(scale, 0);
				tiling = new Vector2(scale, scale);
				return;
			}
			tiling.x = Mathf.Max(tiling.x, 0);
			tiling.y = Mathf.Max(tiling.y, 0);
			scale = Mathf.Abs(tiling.x);
		}

		public void UpdateUVs()
		{
			UpdateScale();
			// The effect centre, converted into the inner mesh's local space, becomes the UV
			// origin.
			Vector3 local = innerRenderer.transform.InverseTransformPoint(effectCenter);

			var w = 1f;
			var h = 1f;

			if (innerRenderer.sharedMaterial.HasTexture(Texture))
			{
				var texture = innerRenderer.sharedMaterial.GetTexture(Texture) as Texture2D;
				if (texture != null)
				{
					w = texture.width;
					h = texture.height;
				}
			}

			// The generator is set to use this rectangle and to skip vertex colours and the
			// uniform UV channels before it rebuilds.
			innerGenerator.useUvRect = true;
			innerGenerator.uvRect = new MeshGenerator.UVRect();
			innerGenerator.uvRect.origin = (Vector2)local + new Vector2(offsetX, offsetY);
			// Size is the texture's pixel size (1 when there is no texture) times tiling, signed
			// by the tile's local scale so a mirrored tile mirrors its UVs: a 256 by 128 texture
			// with tiling (0.5, 1) and local scale x of -1 gives width -128 and height 128.
			innerGenerator.uvRect.width  = w * tiling.x * Mathf.Sign(transform.localScale.x);
			innerGenerator.uvRect.height = h * tiling.y * Mathf.Sign(transform.localScale.y);
			innerGenerator.uvRect.rotation = rotation;
			innerGenerator.uvRect.flipX    = flipX;
			innerGenerator.uvRect.flipY    = flipY;
			innerGenerator.colorVertexes = false;
			innerGenerator.setUniformUv3 = false;
			innerGenerator.setUniformUv4 = false;
			innerGenerator.setUniformUv5 = false;
			innerGenerator.RefreshData();
		}

        void ApplyMaterialBlock()
        {
            innerRenderer.SetPropertyBlock(matBlock);
        }

        void ClearMaterialBlock()
        {
            innerRenderer.SetPropertyBlock(null);
        }

        public void Flash(Color flashColor, float fadeTime, float startAlpha = 1f, float endAlpha = 0f)
        {
            matBlock.SetColor(AddColor, flashColor);
            ApplyMaterialBlock();
            StartCoroutine(GlowCo(flashColor, fadeTime, startAlpha, endAlpha));
        }

		public void Glow(Color glowColor, float transitionDuration = 0, float startAlpha = 0f, float endAlpha = 1f)
        {
            StartCoroutine(GlowCo(glowColor, transitionDuration, startAlpha, endAlpha));
        }

        IEnumerator GlowCo(Color glowColor, float transitionDuration = 0, float startAlpha = 0f, float endAlpha = 1f)
        {
            // Each run takes a new id. After every frame it stops if a newer Flash or Glow has
            // bumped the counter, leaving the block to the newer animation.
            animId++;
            int id = animId;
            float t = 0;
            while (t <= transitionDuration)
            {
                t += Time.deltaTime;
                // A zero duration jumps straight to full progress, so the loop runs once and
                // applies endAlpha. For a 0.5 second fade from 1 to 0, t = 0.25 gives alpha 0.5.
                float percent = Mathf.Clamp01(transitionDuration == 0 ? 1f : t / transitionDuration);
                float a = Mathf.Lerp(startAlpha, endAlpha, percent);
                matBlock.SetColor(AddColor, Color.Lerp(Color.clear, glowColor, a));
                matBlock.SetFloat(Alpha, a);
                ApplyMaterialBlock();
                yield return null;
                if (id != animId)
                {
                    yield break;
                }
            }
            // Only basic tiles drop the block when the animation ends; other tile types keep the
            // final colour and alpha.
            if (tileData.type == TileType.Basic)
            {
                ClearMaterialBlock();
            }
        }

        public void ClearFlash()
        {
            // Basic tiles lose the whole block, while other tiles only have the additive colour
            // reset, so their Alpha value stays as last set.
            if (tileData.type == TileType.Basic)
            {
                ClearMaterialBlock();
                return;
            }
            matBlock.SetColor(AddColor, Color.clear);
            ApplyMaterialBlock();
        }
	}
}
