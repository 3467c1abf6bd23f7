/*
 * Relays the start of a projectile's move to each IProjectileStartMove effect whose conditions
 * pass, one at a time. Each projectile is hooked when added and unhooked when removed.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IProjectileStartMove {
        public Task OnProjectileStartMove(Projectile projectile);
    }

    public class ProjectileStartMoveEvent : BattleAbilityEvent <IProjectileStartMove>{
        public override void OnProjectileAdded(Projectile projectile) {
            projectile.onStartMove += OnProjectileStartMove;
        }

        public override void OnProjectileRemoved(Projectile projectile) {
            projectile.onStartMove -= OnProjectileStartMove;
        }

        private async Task OnProjectileStartMove(Projectile projectile) {
            // Only the projectile is known at move start, so no impact or path reaches the
            // conditions.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, projectile);
            foreach (IProjectileStartMove effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnProjectileStartMove(projectile);
                }
            }
        }
    }
}
