/*
 * Defines the Scar condition, whose instant effect lowers defense by up to 3 while keeping a
 * defense of 1 or more at least 1.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Beasts.Conditions
{
    public class ScarCondition : BeastCondition
    {
        public override BeastConditionType conditionType => BeastConditionType.Scar;

        protected override void StartEvents() { }
        protected override void StopEvents() { }

        public override async Task ApplyInstantEffect()
        {
            // Defense 5 loses 3 and ends at 2; defense 2 loses 1; defense 1 loses 0.
            int defenseReduction = Mathf.Min(3, beast.stats.defense - 1);
            await beast.stats.defense.Lose(defenseReduction);
        }
    }
}
