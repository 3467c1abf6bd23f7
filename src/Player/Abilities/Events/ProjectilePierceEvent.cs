/*
 * Relays each projectile pierce to every IProjectilePierce effect whose conditions pass, awaiting
 * them in order. Each projectile is hooked when added and unhooked when removed.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IProjectilePierce {
        public Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path);
    }

    public class ProjectilePierceEvent : BattleAbilityEvent <IProjectilePierce>{
        public override void OnProjectileAdded(Projectile projectile) {
            projectile.onPierce += OnProjectilePierce;
        }

        public override void OnProjectileRemoved(Projectile projectile) {
            // Unhooking here stops a removed projectile from reaching this event's effects.
            projectile.onPierce -= OnProjectilePierce;
        }

        private async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path) {
            // Conditions get the projectile, impact and move path by position, with no damage
            // record.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, projectile, impact, path);
            foreach (IProjectilePierce effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnProjectilePierce(projectile, impact, path);
                }
            }
        }
    }
}
