/*
 * Passes when the current fight's beast, read from the FightManager singleton, has the chosen
 * condition active; the condition data is not used.
 */
using BeastBreaker.Data;
using BeastBreaker.Systems;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class BeastConditionCondition : BattleAbilityCondition
    {
        public BeastConditionType condition;
        
        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            return VoSingleton<FightManager>.I.beast.IsConditionActive(condition);
        }
    }
}
