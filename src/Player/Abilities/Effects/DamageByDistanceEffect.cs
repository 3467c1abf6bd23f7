/*
 * Deals damage that scales with how far the projectile travelled: one point per stepsPerDamage
 * steps, rounded down. Impact, pierce and AoE-overlap hooks damage the impact's hit entities. AoE
 * spawn damages the area's entities with no impact record. All four compute the amount fresh from
 * the projectile's current stepsMoved.
 */
using BeastBreaker.Esdo.Runtime;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class DamageByDistanceEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce, IProjectileAoeOverlap, IProjectileAoeSpawn
    {
        /// <summary>
        /// Defaults to 3 steps per point of damage.
        /// </summary>
        public AbilityVariableReference stepsPerDamage = new AbilityVariableReference(3);

        int CalcDamage(Projectile projectile)
        {
            // Example: 7 steps with 3 steps per damage gives 7/3, floored to 2; fewer than 3 steps
            // gives 0.
            return Mathf.FloorToInt(projectile.stepsMoved / stepsPerDamage.currentValue);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await DealDamage(CalcDamage(projectile), projectile, impact, impact.hitEntities);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            await DealDamage(CalcDamage(projectile), projectile, impact, impact.hitEntities);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            // No impact record exists for an AoE spawn, so null is passed.
            await DealDamage(CalcDamage(projectile), projectile, null, aoe.entities);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await DealDamage(CalcDamage(projectile), projectile, impact, impact.hitEntities);
        }
    }
}
