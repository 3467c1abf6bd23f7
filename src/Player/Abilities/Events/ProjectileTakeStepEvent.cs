/*
 * Relays each step of a projectile's move to every IProjectileTakeStep effect whose conditions
 * pass, awaiting them in order. Each projectile is hooked when added and unhooked when removed.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IProjectileTakeStep {
        public Task OnProjectileTakeStep(Projectile projectile, int stepCount, MovePath path);
    }

    public class ProjectileTakeStepEvent : BattleAbilityEvent <IProjectileTakeStep>{
        public override void OnProjectileAdded(Projectile projectile) {
            projectile.onTakeStep += OnProjectileTakeStep;
        }

        public override void OnProjectileRemoved(Projectile projectile) {
            projectile.onTakeStep -= OnProjectileTakeStep;
        }

        private async Task OnProjectileTakeStep(Projectile projectile, int stepCount, MovePath path) {
            // stepCount is not part of the condition data; only the effects receive it, together
            // with the path.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, projectile, movePath: path);
            foreach (IProjectileTakeStep effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnProjectileTakeStep(projectile, stepCount, path);
                }
            }
        }
    }
}
