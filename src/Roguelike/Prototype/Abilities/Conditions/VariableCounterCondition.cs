/*
 * Compares two references, each a constant, an ability variable or a counter; for example, a
 * variable at 4 against a constant 3 with GreaterOrEqual passes.
 */
using BeastBreaker.Battle.Abilities;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class VariableCounterCondition : BattleAbilityCondition
    {
        public AbilityVariableReference reference;
        public CompareOp comparison;
        public AbilityVariableReference threshold;

        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            return Compare(comparison, reference.currentValue, threshold.currentValue);
        }
    }
}
