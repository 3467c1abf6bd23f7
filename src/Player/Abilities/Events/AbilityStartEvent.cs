/*
 * Relays the target avatar's ability-start signal to each attached IAbilityStart effect whose
 * conditions pass, in order and one at a time.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IAbilityStart {
        public Task OnAbilityStart();
    }

    public class AbilityStartEvent : BattleAbilityEvent <IAbilityStart>{
        public override void StartListeners() {
            // The base listeners start before the avatar subscription; StopListeners mirrors this
            // order.
            base.StartListeners();
            targetAvatar.onAbilityStart += OnAbilityStart;
        }

        public override void StopListeners() {
            base.StopListeners();
            targetAvatar.onAbilityStart -= OnAbilityStart;
        }

        private async Task OnAbilityStart(Ability ability) {
            // The parameter ability hides the component's field, so conditions judge the ability
            // that is starting instead of the owner of this event.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability);
            foreach (IAbilityStart effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnAbilityStart();
                }
            }
        }
    }
}
