/*
 * Alternates between AttackLeft and AttackDown every turn, ignoring the avatar's position, and
 * fires the plan as an animator trigger.
 */
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using Galnefen;

namespace BeastBreaker.Beasts.Brains
{
	public class ShieldBugBrain : BeastBrain
	{
        public override async Task PlanTurn()
        {
            // Any plan other than AttackLeft leads to AttackLeft.
            if (plan == "AttackLeft")
                plan = "AttackDown";
            else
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
