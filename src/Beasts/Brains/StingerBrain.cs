/*
 * Chooses the stinger's attack from the avatar's area and whether the stinger core survives.
 * SetupTurn fires the plan as an animator trigger with a TurnAround flag.
 */
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using Galnefen;

namespace BeastBreaker.Beasts.Brains
{
    public class StingerBrain : BeastBrain
    {
        private bool turnAround;

        [RequireReference]
        public TileData stingerCore;

        public override async Task PlanTurn()
        {
            // The east and north triangles are mirrored, except at the center, whose attack is
            // never turned around.
            turnAround = (IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.NorthTriangle)) &&
                         !IsAvatarInArea(ArenaArea.CenterOfArena);
            if (IsAvatarInArea(ArenaArea.CenterOfArena))
                plan = "AttackCenter";
            else if (IsAvatarInArea(ArenaArea.WestTriangle) || IsAvatarInArea(ArenaArea.EastTriangle))
            {
                // Both side triangles use the left attack, mirrored for east, and switch to the
                // alternate once the stinger core is destroyed.
                if (IsBeastPartAlive(stingerCore))
                    plan = "AttackLeft";
                else
                    plan = "AttackLeft-alt";
            }
            else
                plan = "AttackDown";
        }

        public override async Task SetupTurn()
        {
            beast.animator.SetTrigger(plan);
            beast.animator.SetBool("TurnAround", turnAround);
        }

        public override async Task ResolveTurn()
        {
        }

        protected override void OnGainCondition(BeastCondition condition)
        {
        }
    }
}
