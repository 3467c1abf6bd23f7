/*
 * Tile modifier that scorches a beast part by drawing an overlay and playing burn particles. For
 * non-redirect entities it also answers regrow attempts from adjacent beast parts with false,
 * after a short particle and sound effect. When the scorched part dies, the modifier removes
 * itself. StartEvents and StopEvents pair their subscriptions, and adjacentTiles remembers each
 * handler so it can be detached later.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Records;
using FMODUnity;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Battle.Essences {
    public class ScorchedEssenceEffect : TileModifier {
        [SerializeField, EventRef] private string stopRegrowthSound;
        [SerializeField] private MeshGenerator meshGenerator;
        [SerializeField] private PrefabPool burnParticlesPool;
        
        /// <summary>
        /// Stores each lambda exactly as it was registered, because a newly built lambda would not
        /// match when unsubscribing from onTryRegrow.
        /// </summary>
        private readonly List<(Tile tile, Func<Task<bool>> action)> adjacentTiles = new List<(Tile, Func<Task<bool>>)>();

        protected override void StartEvents() {
            CreateOverlay(meshGenerator);
            
            if (!isRedirectEntity) {
                beastPart.entity.onDie += OnPartDie;

                foreach (var tile in beastPart.beast.tileAdjacencyMatrix.GetAdjacentTiles(beastPart.tile)) {
                    if (tile.TryGetComponent<BeastBreakable>(out var part)) {
                        Func<Task<bool>> action = () => OnAdjacentTileTryRegrow(tile.GetCenter());
                        part.onTryRegrow += action;
                        adjacentTiles.Add((tile, action));
                    }
                }
            }
            
            SpawnParticles(beastPart.tile.GetCenter());
        }

        protected override void StopEvents() {
            // Skips unsubscribing when the part or beast is gone, and for redirect entities, which
            // never subscribed.
            if (beastPart == null || beastPart.beast == null || isRedirectEntity) return;
            beastPart.entity.onDie -= OnPartDie;

            foreach (var data in adjacentTiles) {
                if (data.tile.TryGetComponent<BeastBreakable>(out var part)) {
                    part.onTryRegrow -= data.action;
                }
            }
            
            adjacentTiles.Clear();
        }

        private void SpawnParticles(Vector3 position) {
            var particles = burnParticlesPool.Spawn<ParticleEffect>();
            particles.transform.position = position;
            particles.Play();
            particles.onFinish += () => {
                // Clearing onFinish before despawning means a reused pooled effect does not carry
                // this despawn handler into its next play.
                particles.onFinish = null;
                burnParticlesPool.Despawn(particles);
            };
        }

        private async Task<bool> OnAdjacentTileTryRegrow(Vector2 position) {
            SpawnParticles(position);
            SoundController.I.PlayOneShot(stopRegrowthSound);
            // Waits 0.125 seconds so the particles and sound start before the regrow attempt gets
            // its false result.
            await Await.Seconds(0.125f);
            return false;
        }

        private async Task OnPartDie(DeathRecord record) {
            beastPart.RemoveTileModifier(this);
        }
    }
}
