/*
 * Compares the ability's weapon resource count, which each weapon subclass defines as ammo, knives
 * or inertia, with a fixed threshold.
 */
namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class WeaponResourceCondition : BattleAbilityCondition
    {
        public CompareOp comparison;
        public int threshold;
        /// <summary>
        /// Compares the ability's resource count.
        /// </summary>
        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            return Compare(comparison, conditionData.ability.weaponResourceCount, threshold);
        }
    }
}
