using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class BlockAmountCondition : BattleAbilityCondition
    {
        public CompareOp comparison;
        public int threshold;

        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            // No projectile passes, before opposite is applied.
            if (conditionData.projectile == null)
            {
                return true;
            }
            return Compare(comparison, targetAvatar.entity.block, threshold);
        }
    }
}
