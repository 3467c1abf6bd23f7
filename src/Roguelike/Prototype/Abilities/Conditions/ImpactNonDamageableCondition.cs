/*
 * Passes when the impact could not deal damage and also did not hit the arena; without a
 * projectile or an impact record, it passes by default.
 */
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class ImpactNonDamageableCondition : BattleAbilityCondition
    {
        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            if (conditionData.projectile == null || conditionData.impact == null)
            {
                return true;
            }
            
            return (!conditionData.impact.canDoDamage && !conditionData.impact.didHitArena);
        }
    }
}
