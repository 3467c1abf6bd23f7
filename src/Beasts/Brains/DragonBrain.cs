/*
 * The dragon brain turns around when the avatar is in the east quadrant and picks a center,
 * top-left or bottom-left attack. SetupTurn fires that trigger and sets a bool named "Turned
 * Around", which is spelled differently from the other brains' "TurnAround".
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;

namespace BeastBreaker.Beasts.Brains
{
    public class DragonBrain : BeastBrain
    {
        private bool turnedAround = false;

        public override async Task PlanTurn()
        {
            turnedAround = IsAvatarInArea( Arenas.ArenaArea.EastQuadrant );
            if( IsAvatarInArea( Arenas.ArenaArea.CenterOfArena ) )
            {
                plan = "CenterAttack";
            }
            else if( IsAvatarInArea( Arenas.ArenaArea.NorthQuadrant ) )
            {
                // Turning around swaps the two side attacks; e.g. an avatar in both the north and
                // east quadrants gets BottomLeftAttack.
                plan = turnedAround ? "BottomLeftAttack" : "TopLeftAttack";
            }
            else 
            {
                plan = turnedAround ? "TopLeftAttack" : "BottomLeftAttack";
            }
        }
        public override async Task SetupTurn()
        {
            string adjustedPlan = plan;
            beast.animator.SetTrigger( adjustedPlan );
            beast.animator.SetBool("Turned Around", turnedAround);
        }

        public override async Task ResolveTurn()
        {
            
        }
    }
}
