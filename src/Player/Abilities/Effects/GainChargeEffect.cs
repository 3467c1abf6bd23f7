/*
 * Adds charge to the target avatar whenever one of its subscribed ability or projectile events
 * fires. The amount is a per-hit value multiplied by how many hits the event counts. Impact and
 * pierce events count the objects they hit, and every other event counts as a single hit. All
 * handlers go through the same private Gain helper, which reads the amount's current value each
 * time it runs.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class GainChargeEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce, IDealtDamage,
        IProjectileAoeSpawn, IProjectileAoeOverlap, IProjectileTakeStep, IAbilityStart, IAbilityEnd
    {
        /// <summary>
        /// Charge added for each counted hit; Gain multiplies it by the hit count.
        /// </summary>
        public AbilityVariableReference amount;

        private async void Gain(int hits)
        {
            // Example: an amount of 2 and an impact that hit 3 objects gives 6 charge; an impact
            // with zero objects hit gives 0.
            var amt = hits * amount.currentValue;
            await targetAvatar.charge.Gain(amt);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            Gain(impact.numObjectsHit);
        }

        public async Task OnDealtDamage(DamageRecord damage)
        {
            Gain(1);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            Gain(1);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            Gain(1);
        }

        public async Task OnProjectileTakeStep(Projectile projectile, int stepCount, MovePath path)
        {
            Gain(1);
        }

        public async Task OnAbilityStart()
        {
            Gain(1);
        }

        public async Task OnAbilityEnd()
        {
            Gain(1);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            Gain(impact.numObjectsHit);
        }
    }
}
