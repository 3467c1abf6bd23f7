/*
 * Reports whether a consumable's ability object has a BattleAbilityRunner with at least one event.
 * A missing runner or a null events array counts as no battle ability.
 */
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace Battle
{
    public static class ConsumableExtensions
    {
        public static bool HasBattleAbility(this Consumable consumable)
        {
            if (consumable.ability.TryGetComponent(out BattleAbilityRunner runner))
            {
                return (runner.events?.Length ?? 0) > 0;
            }

            return false;
        }
    }
}
