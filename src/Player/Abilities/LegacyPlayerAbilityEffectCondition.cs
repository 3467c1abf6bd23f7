/*
 * Conditions that gate legacy ability effects: CheckConditionData bundles the ability with an
 * optional projectile, impact and path, subclasses evaluate it, and opposite inverts the outcome.
 * RestrictedTargetCondition tests each hit entity and can narrow the impact to the entities that
 * pass.
 */
using System.Linq;
using UnityEngine;

namespace BeastBreaker.Player.Abilities
{
    public struct CheckConditionData
    {
        public readonly LegacyPlayerAbility ability;
        public readonly Projectile projectile;
        public readonly Records.ImpactRecord impact;
        public readonly MovePath movePath;

        public CheckConditionData(LegacyPlayerAbility ability, Projectile projectile = null, Records.ImpactRecord impact = null, MovePath movePath = null)
        {
            this.ability = ability;
            this.projectile = projectile;
            this.impact = impact;
            this.movePath = movePath;
        }
    }

    public abstract class LegacyPlayerAbilityEffectCondition : MonoBehaviour
    {
        public enum CompareOp
        {
            Less,
            LessOrEqual,
            Greater,
            GreaterOrEqual,
            Equal,
            EvenlyDivisibleBy,
        }

        public bool opposite;

        protected abstract bool EvaluateCondition(CheckConditionData conditionData);

        public virtual bool CheckCondition(CheckConditionData conditionData)
        {
            var result = EvaluateCondition(conditionData);

            // Acts as exclusive-or: opposite false keeps the result, true flips it.
            return result != opposite;
        }

        protected bool Compare(CompareOp op, int valueA, int valueB)
        {
            // Unlisted operators return true; EvenlyDivisibleBy needs a nonzero valueB, since
            // integer remainder by zero throws, e.g. 6 and 3 give true.
            return op switch
            {
                CompareOp.Equal => valueA == valueB,
                CompareOp.Less => valueA < valueB,
                CompareOp.LessOrEqual => valueA <= valueB,
                CompareOp.Greater => valueA > valueB,
                CompareOp.GreaterOrEqual => valueA >= valueB,
                CompareOp.EvenlyDivisibleBy => valueA % valueB == 0,
                _ => true
            };
        }
    }

    public abstract class RestrictedTargetCondition : LegacyPlayerAbilityEffectCondition
    {
        public bool filterImpactedEntities = true;

        protected abstract bool EvaluateCondition(Entity entity, CheckConditionData conditionData);

        public override bool CheckCondition(CheckConditionData conditionData)
        {
            // Without both a projectile and an impact the check fails, whatever opposite says.
            if (conditionData.projectile == null || conditionData.impact == null)
            {
                return false;
            }

            // Passes when any hit entity's result, after opposite is applied, is true.
            if (conditionData.impact.hitEntities.Any(x => EvaluateCondition(x, conditionData) != opposite))
            {
                if (filterImpactedEntities)
                {
                    // Filtering rewrites the shared impact's entity list to the passing entities,
                    // so anything reading this impact afterwards sees only them; with no passing
                    // entity the list is left untouched.
                    conditionData.impact.SetEntities(conditionData.impact.hitEntities
                        .Where(x => EvaluateCondition(x, conditionData) != opposite).ToList());
                }

                return true;
            }

            return false;
        }

        protected override bool EvaluateCondition(CheckConditionData conditionData)
        {
            var impact = conditionData.impact;
            // Ignores opposite and reports whether any hit entity passes; a null impact gives
            // false.
            return impact != null &&
                   impact.hitEntities.Any(x => EvaluateCondition(x, conditionData));
        }
    }
}
