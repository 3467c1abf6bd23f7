/*
 * Always plans a back kick, which SetupTurn maps to the "Play Back Kick Animation" trigger; any
 * other plan would fire no trigger, and resolving does nothing.
 */
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using Galnefen;

namespace BeastBreaker.Beasts.Brains
{
    public class RiggedFrogBrain : BeastBrain
    {
        public override async Task PlanTurn()
        {
            plan = "Back Kick";
        }

        public override async Task SetupTurn()
        {
            if (plan == "Back Kick")
            {
                beast.animator.SetTrigger("Play Back Kick Animation");
            }
        }

        public override async Task ResolveTurn()
        {
        }
    }
}
