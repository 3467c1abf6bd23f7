/*
 * Plans the rigged boar's attack from the avatar's area, or a fixed trailer attack when
 * trailerBrain is set. SetupTurn passes the plan name straight to the animator as the trigger,
 * along with a "Turned Around" flag.
 */
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using Galnefen;

namespace BeastBreaker.Beasts.Brains
{
    public class RiggedBoarBrain : BeastBrain
    {
        public bool trailerBrain;
        private bool turnedAround;

        public override async Task PlanTurn()
        {
            // Trailer mode returns before turnedAround is updated, so that flag keeps its last
            // value.
            if (trailerBrain)
            {
                plan = "Trailer Attack";
                return;
            }
            
            turnedAround = IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.SouthTriangle);
            // Center wins over the triangles; east and south play mirrored versions of the west
            // and north attacks.
            if (IsAvatarInArea(ArenaArea.CenterOfArena))
                plan = "Impale Center";
            else if (IsAvatarInArea(ArenaArea.WestTriangle) || IsAvatarInArea(ArenaArea.EastTriangle))
                plan = "Swipe Side";
            else
                plan = "Lunge Top";
        }

        public override async Task SetupTurn()
        {
            string trigger = plan;
            beast.animator.SetTrigger(trigger);
            beast.animator.SetBool("Turned Around", turnedAround);
        }

        public override async Task ResolveTurn()
        {
        }
    }
}
