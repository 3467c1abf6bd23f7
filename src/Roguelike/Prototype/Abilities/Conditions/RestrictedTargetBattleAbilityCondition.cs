/*
 * Base for conditions that judge the entities hit by an impact one at a time. CheckCondition needs
 * both a projectile and an impact record. It passes when any hit entity satisfies the per-entity
 * check, with opposite inverting each entity's result. By default it also narrows the impact's
 * entity list to the entities that passed, which changes the impact record for anything that reads
 * it afterwards.
 */
using System.Linq;
using BeastBreaker.Battle.Abilities;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    /// <summary>
    /// BattleAbilityCondition that evaluates each entity hit by an impact
    /// </summary>
    public abstract class RestrictedTargetBattleAbilityCondition : BattleAbilityCondition
    {
        public bool filterImpactedEntities = true;

        protected abstract bool EvaluateCondition(Entity entity, BattleAbilityConditionData conditionData);
        
        public override bool CheckCondition(BattleAbilityConditionData conditionData)
        {
            if (conditionData.projectile == null || conditionData.impact == null)
            {
                return false;
            }

            if (conditionData.impact.hitEntities.Any((x) => EvaluateCondition(x, conditionData) != opposite))
            {
                if (filterImpactedEntities)
                {
                    conditionData.impact.SetEntities(conditionData.impact.hitEntities.Where((x) => EvaluateCondition(x, conditionData) != opposite).ToList());
                }
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Ignores opposite and never filters, unlike CheckCondition; it takes effect only when
        /// this overload is called directly.
        /// </summary>
        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            var record = conditionData.impact;
            if (record == null)
            {
                return false;
            }

            return record.hitEntities.Any((x) => EvaluateCondition(x, conditionData));
        }
    }
}
