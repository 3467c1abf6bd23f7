/*
 * Relays each projectile impact to every IProjectileImpact effect whose conditions pass, awaiting
 * them in order. Each projectile is hooked when added and unhooked when removed.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IProjectileImpact {
        public Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path);
    }

    public class ProjectileImpactEvent : BattleAbilityEvent <IProjectileImpact>{
        public override void OnProjectileAdded(Projectile projectile) {
            projectile.onImpact += OnProjectileImpact;
        }

        public override void OnProjectileRemoved(Projectile projectile) {
            // Unhooking here stops a removed projectile from reaching this event's effects.
            projectile.onImpact -= OnProjectileImpact;
        }

        private async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            // Conditions get the projectile, impact and move path by position, with no damage
            // record.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, projectile, impact, path);
            foreach (IProjectileImpact effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnProjectileImpact(projectile, impact, path);
                }
            }
        }
    }
}
