/*
 * Defines the Anger condition: it registers no events, applying it adds one point of aggro to the
 * beast, and BeastCondition handles its duration.
 */
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Beasts.Conditions
{
    public class AngerCondition : BeastCondition
    {
        public override BeastConditionType conditionType => BeastConditionType.Anger;

        protected override void StartEvents() { }
        protected override void StopEvents() { }

        public override async System.Threading.Tasks.Task ApplyInstantEffect()
        {
            Debug.Log("beep?");
            await beast.stats.aggro.Gain(1);
        }
    }
}
