/*
 * Multiplies a projectile's speed multiplier by a fixed factor each time it steps, impacts,
 * pierces, spawns an area or overlaps one, or deals damage through an impact. Because the factor
 * is multiplied in again on every event, repeated events compound it.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ModifySpeedEffect : BattleAbilityEffect, IProjectileTakeStep, IProjectileImpact, IProjectilePierce,
        IDealtDamage, IProjectileAoeSpawn, IProjectileAoeOverlap
    {
        public float multiplier = 1f;

        private void Modify(Projectile projectile)
        {
            // Example: a factor of 0.9 applied over three steps leaves the multiplier at 0.9 × 0.9
            // × 0.9 ≈ 0.729 of its starting value.
            projectile.speedMultiplier *= multiplier;
        }
        
        public async Task OnProjectileTakeStep(Projectile projectile, int stepCount, MovePath path)
        {
            Modify(projectile);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            Modify(projectile);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            Modify(projectile);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            Modify(projectile);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            Modify(projectile);
        }

        public async Task OnDealtDamage(DamageRecord damage)
        {
            // Damage without an impact record has no projectile attached, so it changes no speed.
            if (damage.impact != null)
            {
                Modify(damage.impact.projectile);
            }
        }
    }
}
