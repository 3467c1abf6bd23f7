/*
 * Passes when the target avatar has an essence equipped, meaning its essence is non-null.
 */
namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class HasEssenceEquippedCondition : BattleAbilityCondition
    {
        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            return targetAvatar.essence != null;
        }
    }
}
