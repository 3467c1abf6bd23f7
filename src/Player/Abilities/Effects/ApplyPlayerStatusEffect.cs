/*
 * Adds the configured status effect prefab to the target avatar, with an amount read from the
 * ability variable's current value each time the effect runs.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Player.StatusEffects;

namespace BeastBreaker.Player.Abilities.Effects {
    public class ApplyPlayerStatusEffect : UniversalBattleAbilityEffect {
        public StatusEffect statusEffectPrefab;
        public AbilityVariableReference amount;
        
        protected override async Task Execute() {
            targetAvatar.AddStatusEffect(statusEffectPrefab, amount.currentValue);
        }
    }
}
