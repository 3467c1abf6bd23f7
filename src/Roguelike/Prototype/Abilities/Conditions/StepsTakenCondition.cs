/*
 * Compares how many steps the projectile has moved with a fixed threshold; for example,
 * LessOrEqual 3 passes after 2 steps. With no projectile, it passes.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class StepsTakenCondition : BattleAbilityCondition
    {
        public CompareOp comparison;
        public int threshold;

        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            if (conditionData.projectile == null)
            {
                return true;
            }
            return Compare(comparison, conditionData.projectile.stepsMoved, threshold);
        }
    }
}
