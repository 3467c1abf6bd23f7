/*
 * Adds charge to the target avatar in proportion to the health of the entities involved in
 * projectile, damage and tile-destruction events. Impacts, pierces, area spawns and area overlaps
 * call Gain once per affected entity, so several entities give several separate gains. Dealt
 * damage and tile destruction use the single target entity in their record. Each gain scales that
 * health by a float multiplier and rounds it to a whole number.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class GainChargeFromTileHealthEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce,
        IDealtDamage, IProjectileAoeSpawn, IProjectileAoeOverlap, ITileDestroyed
    {
        public float multiplier = 1f;

        private async void Gain(int targetHealth)
        {
            // Example: with multiplier 0.5, health 5 gives 2.5, which Mathf.RoundToInt rounds to 2
            // because halves round to even; health 7 gives 3.5, which rounds to 4.
            var amt = Mathf.RoundToInt(multiplier * targetHealth);
            await targetAvatar.charge.Gain(amt);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            foreach (var entity in impact.hitEntities)
            {
                Gain(entity.health);
            }
        }

        public async Task OnDealtDamage(DamageRecord damage)
        {
            Gain(damage.targetEntity.health);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            foreach (var entity in aoe.entities)
            {
                Gain(entity.health);
            }
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            foreach (var entity in impact.hitEntities)
            {
                Gain(entity.health);
            }
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            foreach (var entity in impact.hitEntities)
            {
                Gain(entity.health);
            }
        }

        public async Task OnTileDestroyed(DeathRecord record)
        {
            Gain(record.targetEntity.health);
        }
    }
}
