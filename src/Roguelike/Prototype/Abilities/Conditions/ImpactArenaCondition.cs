/*
 * Passes when the impact hit the arena; if the data lacks a projectile or an impact record, it
 * passes by default instead of failing.
 */
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class ImpactArenaCondition : BattleAbilityCondition
    {
        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            if (conditionData.projectile == null || conditionData.impact == null)
            {
                return true;
            }

            return conditionData.impact.didHitArena;
        }
    }
}
