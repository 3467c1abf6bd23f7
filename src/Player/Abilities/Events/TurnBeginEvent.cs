/*
 * Relays the target avatar's turn-begin signal to each ITurnBegin effect whose conditions pass,
 * one at a time.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Events {
    public interface ITurnBegin {
        public Task OnTurnBegin();
    }

    public class TurnBeginEvent : BattleAbilityEvent <ITurnBegin>{
        /// <summary>
        /// Tied to Unity's enable cycle, so a disabled component misses turn starts; targetAvatar
        /// must already be set when OnEnable runs.
        /// </summary>
        private void OnEnable() {
            targetAvatar.onTurnBegin += OnTurnBegin;
        }

        private void OnDisable() {
            targetAvatar.onTurnBegin -= OnTurnBegin;
        }

        private async Task OnTurnBegin() {
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability);
            foreach (ITurnBegin effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnTurnBegin();
                }
            }
        }
    }
}
