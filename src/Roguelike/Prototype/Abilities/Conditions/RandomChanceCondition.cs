/*
 * Rolls a chance through the run's avatar after converting the 0 to 1 chance to a whole percent;
 * for example, 0.254 becomes 25.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class RandomChanceCondition : BattleAbilityCondition
    {
        [Range(0f, 1f)]
        public float chance;

        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            return RoguelikeToolbox.I.gameState.runState.avatar.RandomChance(Mathf.RoundToInt(chance * 100f));
        }
    }
}
