/*
 * Defines the Slow condition type; it registers no events, its instant effect changes nothing, and
 * BeastCondition handles its duration.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;

namespace BeastBreaker.Beasts.Conditions
{
    public class SlowCondition : BeastCondition
    {
        public override BeastConditionType conditionType => BeastConditionType.Slow;

        protected override void StartEvents() { }
        protected override void StopEvents() { }
        public override async Task ApplyInstantEffect()
        {
            
        }
    }
}
