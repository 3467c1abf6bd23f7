/*
 * Relays the runner's dagger-detach signal to each IDaggerDetach effect whose conditions pass. The
 * subscription lasts for the component's lifetime, from Awake (after base.Awake) to OnDestroy,
 * rather than following the Start/StopListeners cycle.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IDaggerDetach {
        public Task OnDaggerDetach(Entity entity);
    }

    public class DaggerDetachEvent : BattleAbilityEvent <IDaggerDetach>{
        protected override void Awake() {
            base.Awake();
            runner.onDaggerDetach += OnDaggerDetach;
        }

        private void OnDestroy() {
            runner.onDaggerDetach -= OnDaggerDetach;
        }

        private async Task OnDaggerDetach(Entity entity) {
            // Conditions see only the ability; the detached entity goes straight to the effects.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability);
            foreach (IDaggerDetach effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnDaggerDetach(entity);
                }
            }
        }
    }
}
