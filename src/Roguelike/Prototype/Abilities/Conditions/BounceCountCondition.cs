/*
 * Compares the projectile path's bounce count with a threshold that can be a constant, a variable
 * or a counter; with no projectile, the condition passes.
 */
namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class BounceCountCondition : BattleAbilityCondition
    {
        public CompareOp comparison;
        public AbilityVariableReference threshold;
        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            if (conditionData.projectile == null)
            {
                return true;
            }
            return Compare(comparison, conditionData.projectile.movePath.bounceCount, threshold.currentValue);
        }
    }
}
