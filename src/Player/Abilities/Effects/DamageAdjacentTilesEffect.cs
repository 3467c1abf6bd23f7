/*
 * Damages every tile a projectile hit plus each tile adjacent to those, one at a time with a short
 * pause between hits. The impact, pierce and tile-destroyed hooks all route into Damage. Damage
 * keeps only hit entities that are tiles and expands them through the beast's TileAdjacencyMatrix
 * into a set. It then deals the fixed damage to each living tile entity in turn.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Esdo.Runtime;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityAsync;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class DamageAdjacentTilesEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce, ITileDestroyed
    {
        public AbilityVariableReference damage;
        /// <summary>
        /// Delay in seconds awaited after every individual hit, the last one included.
        /// </summary>
        public float pauseBetweenHits = 0.1f;

        /// <summary>
        /// Read once per Damage call, so all tiles in one pass take the same amount.
        /// </summary>
        int realDamage => damage.currentValue;

        async Task Damage(Projectile projectile, ImpactRecord impact)
        {
            // A destroyed-tile record without an impact therefore produces no damage.
            if (impact == null)
            {
                return;
            }

            int targetDamage = realDamage;
            TileAdjacencyMatrix adjacencyMatrix = VoSingleton<FightManager>.I.beast.GetComponent<TileAdjacencyMatrix>();

            List<Tile> hitTilesOnly = new();

            foreach (var entity in impact.hitEntities)
            {
                var tile = entity.GetComponent<Tile>();
                if (tile == null)
                {
                    continue;
                }

                hitTilesOnly.Add(tile);
            }

            // When nothing hit was a tile, there is nothing to expand from and no damage is dealt.
            if (hitTilesOnly.Count <= 0)
            {
                return;
            }

            // The set keeps a tile that was both hit and adjacent to another hit tile, or adjacent
            // to two hit tiles, to a single damage application.
            HashSet<Tile> targetTiles = new();

            foreach (var t in hitTilesOnly)
            {
                targetTiles.Add(t);

                foreach (var t2 in adjacencyMatrix.GetAdjacentTiles(t))
                {
                    targetTiles.Add(t2);
                }
            }

            foreach (var i in targetTiles)
            {
                var entity = i.GetComponent<Entity>();

                // Liveness is checked just before each hit, so a tile killed earlier in this same
                // loop is skipped.
                if(entity == null || !entity.isAlive)
                {
                    continue;
                }

                await DealDamage(targetDamage, projectile, impact, entity);
                await Await.Seconds(pauseBetweenHits);
            }
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Damage(projectile, impact);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Damage(projectile, impact);
        }

        public async Task OnTileDestroyed(DeathRecord record)
        {
            await Damage(record.projectile, record.impact);
        }
    }
}
