/*
 * Relays the runner's dealt-damage signal to each IDealtDamage effect whose conditions pass,
 * awaiting each in turn. Listening runs between StartListeners and StopListeners and is added
 * after the base listeners.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IDealtDamage {
        public Task OnDealtDamage(DamageRecord damage);
    }

    public class DealtDamageEvent : BattleAbilityEvent <IDealtDamage>{
        public override void StartListeners() {
            base.StartListeners();
            runner.onDealtDamage += OnDealtDamage;
        }

        public override void StopListeners() {
            base.StopListeners();
            runner.onDealtDamage -= OnDealtDamage;
        }

        private async Task OnDealtDamage(DamageRecord damage) {
            // Conditions get the damage's projectile and impact plus the damage record itself,
            // with no move path.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, damage.projectile, damage.impact, null, damage);
            foreach (IDealtDamage effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnDealtDamage(damage);
                }
            }
        }
    }
}
