/*
 * Deals a configurable flat damage amount with a chosen damage flavour to every entity a
 * projectile hit, pierced or overlapped, or that an area covered when spawned. Each hook passes
 * its entity list to Execute, which reads the variable's current value and hands everything to the
 * base class's DealDamage in a single call.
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
    public class DamageEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce, IProjectileAoeOverlap, IProjectileAoeSpawn
    {
        /// <summary>
        /// Defaults to Variable mode, so the amount is resolved through the reference whenever
        /// Execute runs.
        /// </summary>
        public AbilityVariableReference damage = new AbilityVariableReference(AbilityVariableReference.Mode.Variable);
        /// <summary>
        /// Forwarded unchanged to DealDamage alongside the amount.
        /// </summary>
        [SerializeField] private DamageFlavor damageFlavor;

        async Task Execute(Projectile projectile, ImpactRecord impact, List<Entity> entities)
        {
            await DealDamage(damage.currentValue, projectile, impact, entities, damageFlavor);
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
            // Spawned areas carry no impact record, so null stands in for it.
            await Execute(projectile, null, aoe.entities);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Execute(projectile, impact, impact.hitEntities);
        }
    }
}
