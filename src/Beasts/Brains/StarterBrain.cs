/*
 * Always plans AttackLeft, whatever the avatar's position, and fires it as the animator trigger in
 * SetupTurn. Resolving and gaining conditions do nothing.
 */
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using System.Threading.Tasks;

namespace BeastBreaker.Beasts.Brains
{
    public class StarterBrain : BeastBrain
    {
        public override async Task PlanTurn()
        {
            plan = "AttackLeft";
        }

        public override async Task SetupTurn()
        {
            beast.animator.SetTrigger(plan);
        }

        public override async Task ResolveTurn()
        {
        }

        protected override void OnGainCondition(BeastCondition condition)
        {
        }
    }
}
