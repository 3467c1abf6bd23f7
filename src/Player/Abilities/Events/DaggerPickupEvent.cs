/*
 * Relays the runner's dagger-pickup signal to each IDaggerPickup effect whose conditions pass. The
 * subscription lasts from Awake (after base.Awake) to OnDestroy, independent of
 * Start/StopListeners.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IDaggerPickup {
        public Task OnDaggerPickup();
    }

    public class DaggerPickupEvent : BattleAbilityEvent <IDaggerPickup>{

        protected override void Awake() {
            base.Awake();
            runner.onDaggerPickup += OnDaggerPickup;
        }

        private void OnDestroy() {
            runner.onDaggerPickup -= OnDaggerPickup;
        }

        private async Task OnDaggerPickup() {
            // The pickup carries no details, so conditions and effects get only the ability
            // context.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability);
            foreach (IDaggerPickup effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnDaggerPickup();
                }
            }
        }
    }
}
