/*
 * Defines the Weaken condition: while it is present, every attack of the beast is marked as
 * drained, and applying it lowers strength by 1.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;

namespace BeastBreaker.Beasts.Conditions
{
    public class WeakCondition : BeastCondition
    {
        public override BeastConditionType conditionType => BeastConditionType.Weaken;

        protected override void StartEvents()
        {
            // Passing true includes inactive attacks, so attacks that are not yet active are
            // marked as well.
            foreach (BeastAttack attack in beast.transform.GetComponentsInChildren<BeastAttack>(true))
                attack.isDrained = true;
        }

        protected override void StopEvents()
        {
            foreach (BeastAttack attack in beast.transform.GetComponentsInChildren<BeastAttack>(true))
                attack.isDrained = false;
        }

        public override async Task ApplyInstantEffect()
        {
            // Strength never drops below 1 here: a beast with strength 1 or less loses nothing.
            if (beast.stats.strength > 1)
                await beast.stats.strength.Lose(1);
        }
    }
}
