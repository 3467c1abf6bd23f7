/*
 * Leaves a pooled snapshot of a tile's inner mesh at the tile's current world pose, fully visible
 * until StartFading is called. Once fading, its material's _Opacity falls linearly from the value
 * read in Awake to zero over FADE_TIME seconds, and then the object returns to the after-image
 * pool. FadeAllAfterImages starts this fade on every instance the pool's GetAll returns.
 */
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class TileAfterImage : MonoBehaviour
    {
        private static readonly float FADE_TIME = 1f;

        private MeshFilter meshFilter;
        private MeshRenderer meshRenderer;

        private float initialOpacity;
        
        private float fadeTime;
        private bool isFading;

        private Mesh afterImageMesh;

        private void Awake() {

            meshFilter = GetComponent<MeshFilter>();
            meshRenderer = GetComponent<MeshRenderer>();

            // Reading meshRenderer.material creates a per-renderer material copy, which OnDestroy
            // destroys. The starting opacity is captured once so Show can restore it on each
            // reuse.
            initialOpacity = meshRenderer.material.GetFloat("_Opacity");
            
            fadeTime = 0;
            isFading = false;
        }

        private void Update() {

            if (isFading) {

                fadeTime += Time.deltaTime;
                // For example, 0.25 s into fading the opacity is 75% of its initial value; once
                // past 1 s the object is despawned instead.
                if (fadeTime > FADE_TIME) {
                    VoSingleton<FightManager>.I.effects.tileAfterImagePrefabPool.Despawn(gameObject);
                } else {
                    meshRenderer.material.SetFloat("_Opacity", Mathf.Lerp(initialOpacity, 0, fadeTime / FADE_TIME));
                }
                
            }
        }

        private void OnDestroy() {
            Destroy(meshRenderer.material);
            if (afterImageMesh != null) {
                Destroy(afterImageMesh);
            }
        }

        /// <summary>
        /// Copies the tile's world pose and its mesh data, so later changes to the tile do not
        /// affect the image. It stays fully visible until StartFading.
        /// </summary>
        public void Show(Tile tile) {

            transform.SetParent(null);
            transform.position = tile.innerTile.transform.position;
            transform.rotation = tile.innerTile.transform.rotation;
            // lossyScale becomes the local scale because the object has just been unparented,
            // which matches the tile's world size.
            transform.localScale = tile.innerTile.transform.lossyScale;
            
            meshRenderer.material.SetFloat("_Opacity", initialOpacity);

            // The mesh is created once per instance and cleared on reuse. Vertices are assigned
            // before triangles because Unity checks triangle indices against the current vertex
            // count.
            if (afterImageMesh == null) {
                afterImageMesh = new Mesh();
            } else {
                afterImageMesh.Clear();
            }
            var mesh = afterImageMesh;
            mesh.vertices = tile.innerTile.meshFilter.mesh.vertices;
            mesh.normals = tile.innerTile.meshFilter.mesh.normals;
            mesh.triangles = tile.innerTile.meshFilter.mesh.triangles;

            meshFilter.mesh = mesh;

            fadeTime = 0;
            isFading = false;
        }

        public void StartFading() {
            fadeTime = 0;
            isFading = true;
        }

        public static void SpawnAfterImage(Tile tile) {
            VoSingleton<FightManager>.I.effects.tileAfterImagePrefabPool.Spawn<TileAfterImage>().Show(tile);
        }

        public static void FadeAllAfterImages() {
            foreach (var afterImage in VoSingleton<FightManager>.I.effects.tileAfterImagePrefabPool.GetAll<TileAfterImage>()) {
                afterImage.StartFading();
            }
        }
    }
}
