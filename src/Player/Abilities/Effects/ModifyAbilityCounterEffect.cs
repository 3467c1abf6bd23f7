/*
 * Each time the effect executes, it combines a shared ability counter's stored value with the
 * configured amount, one by default, using the chosen operation, and writes the result back to the
 * counter.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ModifyAbilityCounterEffect : UniversalBattleAbilityEffect
    {
        [SerializeField] private AbilityCounter counter;
        [SerializeField] private ModifyOp operation;
        [SerializeField] private AbilityVariableReference amount = new AbilityVariableReference(1);

        protected override async Task Execute()
        {
            counter.value = ModifyInt.Modify(counter.value, operation, amount.currentValue);
        }
    }
}
