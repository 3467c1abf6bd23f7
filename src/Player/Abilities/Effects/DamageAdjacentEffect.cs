/*
 * Damages the tiles next to the ones an ability touched, rather than the touched tiles themselves.
 * Every event hook gathers a list of entities and hands it to Execute. These come from impact or
 * pierce hits, AoE overlap or spawn, a broken breakable, or a destroyed tile. Execute asks
 * BeastUtil for the neighbours of each entity's tile, filtered by TileFilter, and deals the
 * configured damage and flavour to all collected neighbours in one DealDamage call. The four
 * boolean fields choose which entity kinds the filter reports.
 */
using BeastBreaker.Battle;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Esdo.Runtime;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class DamageAdjacentEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce, IProjectileAoeOverlap, IProjectileAoeSpawn, IBreakableBreak, ITileDestroyed
    {
        /// <summary>
        /// The four flags split entities into vital cores, non-vital (side) cores, scales, and
        /// everything that is neither a core nor a scale.
        /// </summary>
        public bool damageVitalCores = true;
        public bool damageSideCores = true;
        public bool damageScales = true;
        public bool damageOther = true;
        /// <summary>
        /// Defaults to Variable mode; the current value is read each time Execute runs.
        /// </summary>
        public AbilityVariableReference damage = new(AbilityVariableReference.Mode.Variable);
        [SerializeField] private DamageFlavor damageFlavor;

        async Task Execute(Projectile projectile, ImpactRecord impact, List<Entity> entities)
        {
            var beast = VoSingleton<FightManager>.I.beast;
            List<Entity> otherTargets = new();

            foreach (var entity in entities)
            {
                // Each entity in the list must have a Tile component, and the 1 and TileFilter are
                // passed through to the adjacency query.
                var targetsAdjacent = (from x in BeastUtil.GetAdjacentTiles(beast, entity.GetComponent<Tile>(), 1, TileFilter) select x.GetComponent<Entity>()).ToList();
                // The list is not deduplicated, so a tile next to two source entities is added
                // once for each of them.
                otherTargets.AddRange(targetsAdjacent);
            }

            await DealDamage(damage.currentValue, projectile, impact, otherTargets, damageFlavor);
        }

        /// <summary>
        /// Returns true for dead entities and for any entity whose category has its damage flag
        /// turned off; otherwise it returns false.
        /// </summary>
        bool TileFilter(Tile tile)
        {
            var entity = tile.GetComponent<Entity>();

            if (!entity.isAlive)
            {
                return true;
            }

            // Example: with damageVitalCores off, a core whose tile data is vital returns true
            // here, while a non-vital core falls through to the side-core check.
            if(!damageVitalCores && entity.isBeastCore && tile.data.isVital)
            {
                return true;
            }
            if(!damageSideCores && entity.isBeastCore && !tile.data.isVital)
            {
                return true;
            }
            if(!damageScales && entity.isBeastScale)
            {
                return true;
            }
            if(!damageOther && !entity.isBeastScale && !entity.isBeastCore)
            {
                return true;
            }
            return false;
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Execute(projectile, impact, impact.hitEntities);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            await Execute(projectile, impact, impact.hitEntities);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            // AoE spawn has no impact record, so null is passed on to DealDamage.
            await Execute(projectile, null, aoe.entities);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Execute(projectile, impact, impact.hitEntities);
        }

        /// <summary>
        /// Treats the single broken entity as the source, so only its neighbours are collected.
        /// </summary>
        public async Task OnBreakableBreak(DeathRecord death)
        {
            var projectile = death.projectile;
            var impact = death.impact;
            var list = new List<Entity>();
            list.Add(death.targetEntity);
            await Execute(projectile, impact, list);
        }

        public async Task OnTileDestroyed(DeathRecord record)
        {
            var projectile = record.projectile;
            var impact = record.impact;
            var list = new List<Entity>();
            list.Add(record.targetEntity);
            await Execute(projectile, impact, list);
        }
    }
}
