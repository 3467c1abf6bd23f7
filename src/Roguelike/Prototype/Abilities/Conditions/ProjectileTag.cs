/*
 * Passes when the projectile carries the tag chosen in the inspector; with no projectile in the
 * data, the condition passes by default.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class ProjectileTag : BattleAbilityCondition
    {
        [GameObjectTag]
        public string tag;
        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            if (conditionData.projectile == null)
            {
                return true;
            }
            return conditionData.projectile.CompareTag(tag);
        }
    }
}
