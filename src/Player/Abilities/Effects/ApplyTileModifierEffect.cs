/*
 * Puts one tile modifier prefab on beast breakables reached by impacts, pierces, area overlaps,
 * area spawns, dealt damage or dagger attaches, and every hook funnels into Apply(Entity). Entity
 * lists are processed one entity at a time, in order. Apply(Entity) awaits nothing, which is why
 * the async-without-await warning is disabled.
 */
#pragma warning disable 1998
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using UnityEngine;
using UnityEngine.Serialization;

namespace BeastBreaker.Player.Abilities.Effects {
    public class ApplyTileModifierEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce, IDealtDamage, IProjectileAoeOverlap, IProjectileAoeSpawn, IDaggerAttach {
        [SerializeField]
        private TileModifier tileModifierPrefab;

        private async Task Apply(List<Entity> entities) {
            foreach (Entity e in entities) {
                await Apply(e);
            }
        }

        private async Task Apply(Entity entity) {
            // A redirect is followed one step only; the entity it points to is not checked for a
            // redirect of its own.
            var redirect = entity.GetComponent<RedirectEntity>();
            if (redirect != null) {
                entity = redirect.targetEntity;
            }
            var breakable = entity.GetComponent<BeastBreakable>();
            // Skips entities that are not breakables, are dead, or already carry this prefab, so
            // repeated hits never add a second copy.
            if (breakable == null || !entity.isAlive || breakable.HasTileModifier(tileModifierPrefab)) {
                return;
            }

            var newModifier = breakable.AddTileModifier(tileModifierPrefab);

            if (!newModifier.hideApplyStamp) {
                // Shows, for example, "+" followed by the modifier's short name, in yellow at the
                // center of the breakable's tile and kept within the arena bounds.
                string stampText = "+" + newModifier.tooltipData.GetShortName();
                BBToolbox.I.stamps.Stamp(stampText, Color.yellow, (Vector3) breakable.tile.GetComponent<TileShape>().GetCenter(),
                    BBToolbox.I.visualSettings.genericStamp, null, null, VoSingleton<FightManager>.I.arena.bounds);   
            }
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            await Apply(impact.hitEntities);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact) {
            await Apply(impact.hitEntities);
        }

        public async Task OnDealtDamage(DamageRecord damage) {
            // Damage yields a single target entity instead of a list.
            await Apply(damage.targetEntity);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe) {
            await Apply(aoe.entities);
        }

        public async Task OnDaggerAttach(Entity entity) {
            await Apply(entity);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path) {
            await Apply(impact.hitEntities);
        }
    }
}
