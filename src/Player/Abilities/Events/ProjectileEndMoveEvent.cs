/*
 * Relays the end of a projectile's move to each IProjectileEndMove effect whose conditions pass.
 * Each projectile is hooked when added and unhooked when removed.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IProjectileEndMove {
        public Task OnProjectileEndMove(Projectile projectile, MovePath path);
    }

    public class ProjectileEndMoveEvent : BattleAbilityEvent <IProjectileEndMove>{
        public override void OnProjectileAdded(Projectile projectile) {
            projectile.onEndMove += OnProjectileEndMove;
        }

        public override void OnProjectileRemoved(Projectile projectile) {
            projectile.onEndMove -= OnProjectileEndMove;
        }

        private async Task OnProjectileEndMove(Projectile projectile, MovePath path) {
            // Conditions get the projectile and the finished move path, passed by name; no impact
            // is supplied.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, projectile, movePath: path);
            foreach (IProjectileEndMove effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnProjectileEndMove(projectile, path);
                }
            }
        }
    }
}
