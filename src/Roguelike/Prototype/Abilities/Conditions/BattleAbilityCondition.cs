/*
 * Base for ability conditions. Subclasses implement EvaluateCondition, and CheckCondition compares
 * that result with opposite using !=, which acts as exclusive-or and inverts the result when
 * opposite is set. Compare supplies the shared integer comparison used by threshold-based
 * subclasses.
 */
using BeastBreaker.Battle.Abilities;
using UnityEngine;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public abstract class BattleAbilityCondition : BattleAbilityNode
    {
        public enum CompareOp
        {
            Less,
            LessOrEqual,
            Greater,
            GreaterOrEqual,
            Equal,
            EvenlyDivisibleBy
        }

        public bool opposite;

        protected abstract bool EvaluateCondition(BattleAbilityConditionData conditionData);

        public virtual bool CheckCondition(BattleAbilityConditionData conditionData)
        {
            return EvaluateCondition(conditionData) != opposite;
        }
        
        protected bool Compare(CompareOp op, int valueA, int valueB)
        {
            switch (op)
            {
                case CompareOp.Equal:
                    return valueA == valueB;
                case CompareOp.Less:
                    return valueA < valueB;
                case CompareOp.LessOrEqual:
                    return valueA <= valueB;
                case CompareOp.Greater:
                    return valueA > valueB;
                case CompareOp.GreaterOrEqual:
                    return valueA >= valueB;
                // A zero valueB throws DivideByZeroException; for example, 9 and 3 gives true,
                // while 10 and 3 gives false.
                case CompareOp.EvenlyDivisibleBy:
                    return valueA % valueB == 0;
            }
            // Reached only for an op value outside the enum members.
            return true;
        }
    }
}
