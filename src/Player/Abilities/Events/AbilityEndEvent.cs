/*
 * Relays the target avatar's ability-end signal to each attached IAbilityEnd effect whose
 * conditions pass, awaiting them one after another.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IAbilityEnd {
        public Task OnAbilityEnd();
    }

    public class AbilityEndEvent : BattleAbilityEvent <IAbilityEnd>{
        public override void StartListeners() {
            // The base listeners start before this subscription, and StopListeners follows the
            // same order.
            base.StartListeners();
            targetAvatar.onAbilityEnd += OnAbilityEnd;
        }

        public override void StopListeners() {
            base.StopListeners();
            targetAvatar.onAbilityEnd -= OnAbilityEnd;
        }

        private async Task OnAbilityEnd(Ability ability) {
            // Here ability is the handler's parameter, not the component's field, so conditions
            // are checked against the ability that just ended.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability);
            foreach (IAbilityEnd effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnAbilityEnd();
                }
            }
        }
    }
}
