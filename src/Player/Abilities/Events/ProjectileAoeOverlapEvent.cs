/*
 * Turns a projectile's area-overlap signal into one single-entity impact per overlapped entity,
 * and offers each impact to every IProjectileAoeOverlap effect whose conditions pass.
 * Subscriptions are made per projectile through OnProjectileAdded and OnProjectileRemoved.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IProjectileAoeOverlap {
        public Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact);
    }

    public class ProjectileAoeOverlapEvent : BattleAbilityEvent <IProjectileAoeOverlap>{
        public override void OnProjectileAdded(Projectile projectile) {
            projectile.onAoeOverlap += OnProjectileAoeOverlap;
        }

        public override void OnProjectileRemoved(Projectile projectile) {
            projectile.onAoeOverlap -= OnProjectileAoeOverlap;
        }

        private async Task OnProjectileAoeOverlap(Projectile projectile, List<Entity> hitEntities) {
            // Conditions are checked per entity, so 3 entities and 2 passing effects give 6 calls,
            // in entity order.
            foreach (Entity e in hitEntities) {
                // The hit count is 1 because exactly one entity is added to this impact.
                var impact = new ImpactRecord(projectile, projectile.transform.position, projectile.moveDir, projectile.moveDir, -projectile.moveDir, 1, false, false, true);
                // Each impact is new and holds only this entity, so an effect cannot see the other
                // overlapped entities.
                impact.AddEntity(e);
                
                BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, projectile, impact);
                foreach (IProjectileAoeOverlap effect in effects) {
                    var bbEffect = effect as BattleAbilityEffect;
                    if (bbEffect.CheckConditions(conditionData)) {
                        await effect.OnProjectileAoeOverlap(projectile, impact);
                    }
                }
            }
        }
    }
}
