/*
 * Relays the end of a projectile's grind to each IProjectileGrindEnd effect whose conditions pass,
 * awaiting them in order. Each projectile is hooked when added and unhooked when removed.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IProjectileGrindEnd {
        public Task OnProjectileGrindEnd(Projectile projectile, MovePath path);
    }

    public class ProjectileGrindEndEvent : BattleAbilityEvent <IProjectileGrindEnd>{
        public override void OnProjectileAdded(Projectile projectile) {
            projectile.onGrindEnd += OnProjectileGrindEnd;
        }

        public override void OnProjectileRemoved(Projectile projectile) {
            projectile.onGrindEnd -= OnProjectileGrindEnd;
        }

        private async Task OnProjectileGrindEnd(Projectile projectile, MovePath path) {
            // Conditions get the projectile and the current move path, passed by name; no impact
            // is supplied.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, projectile, movePath: path);
            foreach (IProjectileGrindEnd effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnProjectileGrindEnd(projectile, path);
                }
            }
        }
    }
}
