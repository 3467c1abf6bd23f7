/*
 * Relays the fight beast's breakable-break signal to each IBreakableBreak effect whose conditions
 * pass, handing over the full death record. The beast is fetched from the FightManager singleton
 * both when subscribing and when unsubscribing, so it must be the same object at both times.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Abilities.Events {
    public interface IBreakableBreak {
        public Task OnBreakableBreak(DeathRecord death);
    }

    public class BreakableBreakEvent : BattleAbilityEvent <IBreakableBreak>{
        public override void StartListeners() {
            VoSingleton<FightManager>.I.beast.onBreakableBreak += OnBreakableBreak;
        }

        public override void StopListeners() {
            VoSingleton<FightManager>.I.beast.onBreakableBreak -= OnBreakableBreak;
        }

        private async Task OnBreakableBreak(DeathRecord death) {
            // Conditions get the death's projectile, impact and damage; the move path is left
            // null.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, death.projectile, death.impact, null, death.damage);
            foreach (IBreakableBreak effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnBreakableBreak(death);
                }
            }
        }
    }
}
