namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class WeaponResourceCondition : BattleAbilityCondition
    {
        public CompareOp comparison;
        public int threshold;
        /// <summary>
        /// No projectile passes; compares the ability's resource count.
        /// </summary>
        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            if (conditionData.projectile == null)
            {
                return true;
            }

            return Compare(comparison, conditionData.ability.weaponResourceCount, threshold);
        }
    }
}
