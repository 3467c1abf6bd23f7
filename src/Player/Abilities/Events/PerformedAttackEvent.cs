/*
 * Relays the runner's performed-attack signal to each IPerformedAttack effect whose conditions
 * pass, one effect at a time, while the listeners are started.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IPerformedAttack {
        public Task OnPerformedAttack(AttackRecord attack);
    }

    public class PerformedAttackEvent : BattleAbilityEvent <IPerformedAttack>{
        public override void StartListeners() {
            base.StartListeners();
            runner.onPerformedAttack += OnPerformedAttack;
        }

        public override void StopListeners() {
            base.StopListeners();
            runner.onPerformedAttack -= OnPerformedAttack;
        }

        private async Task OnPerformedAttack(AttackRecord attack) {
            // Conditions see the attack's projectile and impact, with no move path or damage,
            // while effects still get the whole attack record.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, attack.projectile, attack.impact);
            foreach (IPerformedAttack effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnPerformedAttack(attack);
                }
            }
        }
    }
}
