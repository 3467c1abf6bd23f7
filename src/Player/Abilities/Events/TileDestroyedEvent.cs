/*
 * Listens to the same beast breakable-break signal as BreakableBreakEvent, but dispatches to
 * ITileDestroyed effects whose conditions pass. The beast is fetched from the FightManager
 * singleton at both subscribe and unsubscribe time, after and around the base listeners.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Abilities.Events {
    public interface ITileDestroyed {
        public Task OnTileDestroyed(DeathRecord record);
    }

    public class TileDestroyedEvent : BattleAbilityEvent <ITileDestroyed>{

        public override void StartListeners() {
            base.StartListeners();
            VoSingleton<FightManager>.I.beast.onBreakableBreak += OnTileDestroyed;
        }
        public override void StopListeners() {
            base.StopListeners();
            VoSingleton<FightManager>.I.beast.onBreakableBreak -= OnTileDestroyed;
        }

        private async Task OnTileDestroyed(DeathRecord record) {
            // Unlike the breakable-break relay, conditions get only the projectile and impact
            // here, with no damage record.
            BattleAbilityConditionData conditionData = new BattleAbilityConditionData(ability, record.projectile, record.impact);
            foreach (ITileDestroyed effect in effects) {
                var bbEffect = effect as BattleAbilityEffect;
                if (bbEffect.CheckConditions(conditionData)) {
                    await effect.OnTileDestroyed(record);
                }
            }
        }
    }
}
