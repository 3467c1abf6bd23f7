/*
 * Chooses the punch from the avatar's triangle: west gives left, east right, south down, and any
 * other position up. SetupTurn fires only two triggers, and the right and up plans reuse the left
 * and down triggers with TurnAround set true. For example, plan "AttackUp" fires "AttackDown" with
 * TurnAround true.
 */
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;

namespace BeastBreaker.Beasts.Brains
{
    public class PunchBrain : BeastBrain
    {
        public override async Task PlanTurn()
        {
            if (IsAvatarInArea(ArenaArea.WestTriangle))
                plan = "AttackLeft";
            else if (IsAvatarInArea(ArenaArea.EastTriangle))
                plan = "AttackRight";
            else if (IsAvatarInArea(ArenaArea.SouthTriangle))
                plan = "AttackDown";
            else
                plan = "AttackUp";
        }

        public override async Task SetupTurn()
        {
            if (plan == "AttackLeft" || plan == "AttackRight")
            {
                beast.animator.SetTrigger("AttackLeft");
                beast.animator.SetBool("TurnAround", plan == "AttackRight");
            }
            else
            {
                beast.animator.SetTrigger("AttackDown");
                beast.animator.SetBool("TurnAround", plan == "AttackUp");
            }
        }

        public override async Task ResolveTurn()
        {
        }

        protected override void OnGainCondition(BeastCondition condition)
        {
        }
    }
}
