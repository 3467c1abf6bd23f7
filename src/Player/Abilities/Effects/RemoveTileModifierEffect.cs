/*
 * Strips one configured tile modifier from beast tiles touched by the ability. This covers
 * impacts, pierces, AOE overlaps and spawns, dealt damage and dagger detaches. Every handler
 * funnels into Remove, and lists are processed one entity at a time.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class RemoveTileModifierEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce, IDealtDamage,
        IProjectileAoeOverlap, IProjectileAoeSpawn, IDaggerDetach
    {
        [SerializeField] private TileModifier tileModifierPrefab;

        /// <summary>
        /// Entities are handled one after another in list order, each awaited before the next
        /// starts.
        /// </summary>
        async Task Remove(List<Entity> entities)
        {
            foreach (var entity in entities)
            {
                await Remove(entity);
            }
        }

        async Task Remove(Entity entity)
        {
            // A RedirectEntity forwards the removal to its targetEntity; this is followed one step
            // only, so a target that also redirects is not followed further.
            RedirectEntity redirect = entity.GetComponent<RedirectEntity>();
            if (redirect != null)
            {
                entity = redirect.targetEntity;
            }
            
            var beastBreakable = entity.GetComponent<BeastBreakable>();
            // Skips entities that are not beast breakables, are dead, or do not carry this
            // modifier, so removal is only attempted where it applies.
            if (beastBreakable == null || !entity.isAlive || !beastBreakable.HasTileModifier(tileModifierPrefab)) return;
            
            beastBreakable.RemoveTileModifier(tileModifierPrefab);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Remove(impact.hitEntities);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            await Remove(impact.hitEntities);
        }

        public async Task OnDealtDamage(DamageRecord damage)
        {
            // Damage carries a single target, so the single-entity overload is used here.
            await Remove(damage.targetEntity);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            // Uses the AOE's own entity list at the time it spawns rather than an impact record.
            await Remove(aoe.entities);
        }

        public async Task OnDaggerDetach(Entity entity)
        {
            await Remove(entity);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Remove(impact.hitEntities);
        }
    }
}
