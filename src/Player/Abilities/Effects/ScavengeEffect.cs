/*
 * Scatters loot pickups at the point where a projectile impacts or pierces. Both handlers pass the
 * impact position to SpawnLoot, which hands the prefab and ranges to PickupHelper.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Pickups;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ScavengeEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce
    {
        public GameObject lootPrefab;
        /// <summary>
        /// Defaults spawn one pickup, anywhere on the full 0–360 circle, at a distance between 100
        /// and 200.
        /// </summary>
        public IntRange amount = new IntRange(1, 1);
        public FloatRange angleRandomize = new FloatRange(0, 360);
        public FloatRange scatterDistance = new FloatRange(100, 200);
        
        

        /// <summary>
        /// The work here is a single synchronous call to PickupHelper.
        /// </summary>
        async Task SpawnLoot(Vector2 position)
        {
            PickupHelper.SpawnPickups(lootPrefab, position, amount, angleRandomize, scatterDistance);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await SpawnLoot(impact.pos);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await SpawnLoot(impact.pos);
        }
    }
}
