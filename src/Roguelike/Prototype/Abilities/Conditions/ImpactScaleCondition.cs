/*
 * Checked for each hit entity; it passes when the entity is flagged as a beast scale.
 */
namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class ImpactScaleCondition : RestrictedTargetBattleAbilityCondition
    {
        protected override bool EvaluateCondition(Entity entity, BattleAbilityConditionData conditionData)
        {
            return entity.isBeastScale;
        }
    }
}
