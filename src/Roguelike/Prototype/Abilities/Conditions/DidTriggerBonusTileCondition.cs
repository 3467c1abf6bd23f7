/*
 * Passes only when the condition data carries a damage record that triggered a bonus; missing
 * damage data fails.
 */
namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class DidTriggerBonusTileCondition : BattleAbilityCondition
    {
        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            if (conditionData.damage == null)
                return false;
            return conditionData.damage.didTriggerBonus;
        }
    }
}
