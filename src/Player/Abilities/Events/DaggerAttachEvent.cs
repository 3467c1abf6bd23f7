/*
 * Relays the runner's dagger-attach signal to each IDaggerAttach effect whose conditions pass. The
 * subscription lasts for the component's lifetime, from Awake (after base.Awake) to OnDestroy,
 * rather than following the Start/StopListeners cycle.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IDaggerAttach {
        public Task OnDaggerAttach(Entity entity);
    }

    public class DaggerAttachEvent : BattleAbilityEvent <IDaggerAttach>{
        protected override void Awake() {
            base.Awake();
            runner.onDaggerAttach += OnDaggerAttach;
        }

        private void OnDestroy() {
            runner.onDaggerAttach -= OnDaggerAttach;
        }

        private async Task OnDaggerAttach(Entity entity) {
            // Conditions see only the ability; the attached entity goes straight to the effects.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability);
            foreach (IDaggerAttach effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnDaggerAttach(entity);
                }
            }
        }
    }
}
