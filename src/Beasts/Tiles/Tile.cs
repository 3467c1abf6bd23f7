/*
 * Groups the meshes that draw one beast tile, an inner mesh plus interior and exterior mortar
 * meshes, with the collider, shaders, data and entity components found on the same object. It
 * keeps their render orders in step and shows or hides the meshes together. It also forwards glow
 * and flash to the shaders, swaps and restores the inner material, and answers overlap and
 * world-centre queries.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Rendering;
using FMOD;
using FMOD.Studio;
using JetBrains.Annotations;
using UnityEngine;
using Galnefen;
using Debug = UnityEngine.Debug;
using Galnefen.Framework;

namespace BeastBreaker.Beasts.Tiles
{
    [SelectionBase]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(TileShape))]
    public class Tile : MonoBehaviour
    {
        /// <summary>
        /// Invoked at the end of Hide and Show respectively.
        /// </summary>
        public System.Action onHide;
        public System.Action onShow;

        [RequireReference] public MeshGenerator innerTile;
        public List<MeshGenerator> interiorMortars = new List<MeshGenerator>();
        public List<MeshGenerator> exteriorMortars = new List<MeshGenerator>();

        /// <summary>
        /// Serialized tile order. OnValidate pushes it through the orderInLayer setter while
        /// editing.
        /// </summary>
        [SerializeField] private int _orderInLayer;

        private Material baseMaterial;
        
        private Vector2? centerCached;

        public bool hasInteriorMortar => interiorMortars.Count > 0;
        public bool hasExteriorMortar => exteriorMortars.Count > 0;

        public int orderInLayer
        {
            // Render orders are stored as ten times the tile order, which gives each tile its own
            // band of ten slots. Integer division recovers the tile order; for example, 57 gives
            // 5.
            get => innerTile.renderOrder.orderInLayer / 10;
            set
            {
                // The old inner order must be read before it is overwritten, so each mortar can
                // keep its offset from the inner mesh. For example, inner 50 and mortar 52 with a
                // new value of 7 become 70 and 72.
                var prevOrderInLayer = innerTile.renderOrder.orderInLayer;
                _orderInLayer = value;
                innerTile.renderOrder.orderInLayer = value * 10;
                foreach (var x in interiorMortars)
                {
                    var offset = x.renderOrder.orderInLayer - prevOrderInLayer;
                    x.renderOrder.orderInLayer = (value * 10) + offset;
                }
                foreach (var x in exteriorMortars)
                {
                    var offset = x.renderOrder.orderInLayer - prevOrderInLayer;
                    x.renderOrder.orderInLayer = (value * 10) + offset;
                }
                
                // The health bar takes slot 9, the top of the tile's band, so it draws above the
                // tile's meshes.
                var healthDisplayOrderInLayer = (value * 10) + 9;

                // healthDisplay searches the hierarchy on every access, so it is read only once
                // here.
                var healthBar = healthDisplay;
                if (healthBar != null && healthBar.orderInLayer != healthDisplayOrderInLayer)
                {
                    healthBar.orderInLayer = healthDisplayOrderInLayer;
                }
            }
        }

        public TileData      data { get; private set; }
        public Collider2D    collider { get; private set; }
        public BeastShaders  shaders { get; private set; }
        public Entity        entity { get; private set; }

        /// <summary>
        /// Searches this object and its children on every access, with no caching.
        /// </summary>
        public BeastHealthDisplay healthDisplay => gameObject.GetComponentInChildren<BeastHealthDisplay>();

        private void Awake()
        {
            collider = GetComponent<Collider2D>();
            shaders  = GetComponent<BeastShaders>();
            data     = GetComponent<TileData>();
            entity   = GetComponent<Entity>();
            
            // Only the collider is checked here. A missing shaders component is handled later by
            // Glow and Flash.
            if (collider == null)
            {
                Debug.LogError("Tile does not have collider!");
            }
        }
        
        private void OnValidate()
        {
            // Runs only outside play mode and only once innerTile is assigned, so inspector edits
            // to the order reach the meshes.
            if (Application.isPlaying)
            {
                return;
            }

            if (innerTile == null)
            {
                return;
            }

            orderInLayer = _orderInLayer;
        }

        public void Glow(Color glowColor, float transitionDuration = 0f, float startAlpha = 0f, float endAlpha = 1f)
        {
            if (shaders == null)
            {
                Debug.LogWarning("Trying to make tile glow, but it has no BeastShaders component");
                return;
            }
            shaders.Glow(glowColor, transitionDuration, startAlpha, endAlpha);
        }

        public void Flash(Color flashColor, float fadeTime)
        {
            if (shaders == null)
            {
                Debug.LogWarning("Trying to flash tile, but it has no BeastShaders component");
                return;
            }

            // The flash goes from alpha 1 down to 0 over fadeTime.
            shaders.Flash(flashColor, fadeTime, 1f, 0f);
        }

        public void OverrideMaterial([NotNull] Material material)
        {
            // The shared material is captured only on the first override, so after several
            // overrides ResetMaterial still restores the original.
            if (baseMaterial == null)
            {
                baseMaterial = innerTile.meshRenderer.sharedMaterial;
            }
            innerTile.meshRenderer.material = material;
        }
        
        public void ResetMaterial()
        {
            // If OverrideMaterial was never called, there is nothing to restore.
            if (baseMaterial == null)
            {
                return;
            }
            innerTile.meshRenderer.material = baseMaterial;
        }

        public void DisableCollision()
        {
            collider.enabled = false;
        }

        public void EnableCollision()
        {
            collider.enabled = true;
        }

        public void Hide()
        {
            // Only the mesh objects are toggled. The tile's own object and its collider stay
            // active.
            innerTile.gameObject.SetActive(false);
            foreach (var x in interiorMortars) {x.gameObject.SetActive(false);}
            foreach (var x in exteriorMortars) {x.gameObject.SetActive(false);}
            onHide?.Invoke();
        }
        public void Show()
        {
            innerTile.gameObject.SetActive(true);
            foreach (var x in interiorMortars) {x.gameObject.SetActive(true);}
            foreach (var x in exteriorMortars) {x.gameObject.SetActive(true);}
            onShow?.Invoke();
            
            if (shaders != null)
            {
                // Showing also clears any flash that was running when the tile was hidden.
                shaders.ClearFlash();
            }
        }

        /// <summary>
        /// Bad for Garbage Collection! Reduce use!
        /// </summary>
        [NotNull]
        public List<Entity> GetEntityOverlaps(LayerMask layerMask, EntityTeam excludeTeam)
        {
            if (!gameObject.activeInHierarchy)
            {
                // An inactive object only causes a warning; the query still runs.
                Debug.LogWarning($"Trying to get collider overlaps from {name}, but this gameobject is inactive", this);
            }
            
            var ret       = new List<Entity>();
            var mask      = new ContactFilter2D();
            mask.SetLayerMask(layerMask);
            mask.useLayerMask = true;
            // The buffer holds 32 colliders, so at most 32 overlaps are examined and any beyond
            // that are ignored.
            var hits      = new Collider2D[32];
            var hitsCount = Physics2D.OverlapCollider(collider, mask, hits);

            for (var i = 0 ; i < hitsCount ; i++)
            {
                var col = hits[i];

                var collisionEntity = col.gameObject.GetComponent<Entity>();
                if (collisionEntity == null)
                {
                    continue;
                }

                if (collisionEntity.team == excludeTeam)
                {
                    continue;
                }

                // An entity linked to one already collected is skipped, so each linked group adds
                // only its first hit in the order the physics query returned them.
                var shouldAdd = true;
                foreach (var x in ret)
                {
                    if (Entity.IsLinked(collisionEntity, x))
                    {
                        shouldAdd = false;
                        break;
                    }
                }
                if (shouldAdd)
                {
                    ret.Add(collisionEntity);
                }
            }

            return ret;
        }
        
        /// <summary>
        /// In world space
        /// </summary>
        public Vector2 GetCenter()
        {
            // The centre is computed once from the inner mesh outline in its local space and then
            // cached.
            if (centerCached == null)
            {
                centerCached = VoHelp2D.GetCenter(innerTile.outline);
            }

            // Transforming the cached centre on each call picks up movement, but outline changes
            // after the first call do not.
            return innerTile.transform.TransformPoint(centerCached.Value);
        }
    }
}
