/*
 * Always evaluates to false, so the condition passes only when opposite is set.
 */
using UnityEngine.Assertions;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class IsGrindingCondition : BattleAbilityCondition
    {
        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            return false;
        }
    }
}
