/*
 * Deals damage equal to a fraction of each target's current health, floored, to every entity the
 * projectile or area touched. All four hooks collect their targets and pass them to Damage. Damage
 * works out and applies each target's damage separately and in sequence.
 */
using BeastBreaker.Esdo.Runtime;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class DamageByHealthPercentEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce, IProjectileAoeOverlap, IProjectileAoeSpawn
    {
        /// <summary>
        /// Fraction of current health; 0.5 halves it.
        /// </summary>
        public float percent = 0.5f;

        async Task Damage(Projectile projectile, ImpactRecord impact, IEnumerable<Entity> hits)
        {
            foreach (var h in hits)
            {
                // Uses this target's health at the moment it is reached. Example: 15 health at 0.5
                // gives 7.5, which floors to 7; a target with 1 health takes 0.
                int damage = Mathf.FloorToInt(h.health.amount * percent);
                await DealDamage(damage, projectile, impact, h);
            }
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Damage(projectile, impact, impact.hitEntities);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            await Damage(projectile, impact, impact.hitEntities);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            // AoE spawn carries no impact record, so null is passed to DealDamage.
            await Damage(projectile, null, aoe.entities);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Damage(projectile, impact, impact.hitEntities);
        }
    }
}
