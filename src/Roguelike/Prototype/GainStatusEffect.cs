/*
 * Recurring passive effect that, when triggered, adds the status effect prefab to the avatar with
 * amount; the add call is not awaited.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Battle;

namespace BeastBreaker.Roguelike.Prototype
{
    public class GainStatusEffect : RecurringPassiveEffect
    {
        public StatusEffect statusEffectPrefab;
        public int amount;

        public override async Task OnTrigger()
        {
            FightManager.I.avatar.AddStatusEffect(statusEffectPrefab, amount);
        }
    }
}
