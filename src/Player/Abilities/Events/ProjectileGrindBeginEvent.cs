/*
 * Relays the start of a projectile's grind to each IProjectileGrindBegin effect whose conditions
 * pass, awaiting them in order. Each projectile is hooked when added and unhooked when removed.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IProjectileGrindBegin {
        public Task OnProjectileGrindBegin(Projectile projectile, MovePath path);
    }

    public class ProjectileGrindBeginEvent : BattleAbilityEvent <IProjectileGrindBegin>{
        public override void OnProjectileAdded(Projectile projectile) {
            projectile.onGrindBegin += OnProjectileGrindBegin;
        }

        public override void OnProjectileRemoved(Projectile projectile) {
            projectile.onGrindBegin -= OnProjectileGrindBegin;
        }

        private async Task OnProjectileGrindBegin(Projectile projectile, MovePath path) {
            // Conditions get the projectile and the current move path, passed by name; no impact
            // is supplied.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, projectile, movePath: path);
            foreach (IProjectileGrindBegin effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnProjectileGrindBegin(projectile, path);
                }
            }
        }
    }
}
