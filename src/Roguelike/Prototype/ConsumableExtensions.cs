/*
 * Tells whether a consumable's ability carries a MapAbilityRunner with at least one effect. A
 * missing runner, or a null effects array, counts as none.
 */
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    public static class ConsumableExtensions
    {
        public static bool HasMapAbility(this Consumable consumable)
        {
            if (consumable.ability.TryGetComponent<MapAbilityRunner>(out var runner))
            {
                return (runner.effects?.Length ?? 0) > 0;
            }
            return false;
        }
    }
}
