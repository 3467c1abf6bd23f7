/*
 * Compares the target avatar's current block with a fixed threshold; for example, Greater with
 * threshold 5 passes at block 6.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class BlockAmountCondition : BattleAbilityCondition
    {
        public CompareOp comparison;
        public int threshold;

        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            return Compare(comparison, targetAvatar.entity.block, threshold);
        }
    }
}
