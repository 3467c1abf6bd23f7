/*
 * Wraps a projectile's newly spawned area of effect in one impact so conditions can judge it, then
 * calls each IProjectileAoeSpawn effect whose conditions pass. Subscriptions follow projectiles as
 * they are added and removed.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IProjectileAoeSpawn {
        public Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect areaOfEffect);
    }

    public class ProjectileAoeSpawnEvent : BattleAbilityEvent <IProjectileAoeSpawn>{
        public override void OnProjectileAdded(Projectile projectile) {
            projectile.onAoeSpawn += OnProjectileAoeSpawn;
        }

        public override void OnProjectileRemoved(Projectile projectile) {
            projectile.onAoeSpawn -= OnProjectileAoeSpawn;
        }

        private async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect areaOfEffect) {
            // The hit count equals the area's entity count, so 4 entities give 4, and each of
            // those entities is added below.
            var impact = new ImpactRecord(projectile, projectile.transform.position, projectile.moveDir, projectile.moveDir, -projectile.moveDir, areaOfEffect.entities.Count, false, false, true);
            foreach (Entity e in areaOfEffect.entities) {
                impact.AddEntity(e);
            }
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, projectile, impact);
            foreach (IProjectileAoeSpawn effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    // Effects get the raw area of effect; the impact built above is used only for
                    // the condition check.
                    await effect.OnProjectileAoeSpawn(projectile, areaOfEffect);
                }
            }
        }
    }
}
