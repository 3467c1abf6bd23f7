/*
 * Picks the horse crab's attack each turn from the avatar's arena triangle and which tail parts
 * survive. SetupTurn hands the result to the animator as a trigger with a mirroring flag. PlanTurn
 * must run first, since SetupTurn reads both plan and turnAround.
 */
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using Galnefen;

namespace BeastBreaker.Beasts.Brains
{
    public class HorseCrabBrain : BeastBrain
    {
        private bool turnAround;
        
        [RequireReference]
        public TileData tailCore;
        public TileData tailEndCore;

        public override async Task PlanTurn()
        {
            // The south and east triangles play the mirrored version of each attack.
            turnAround = IsAvatarInArea(ArenaArea.SouthTriangle) || IsAvatarInArea(ArenaArea.EastTriangle);
            // North and south use the vertical attacks, while east, west or no triangle fall to
            // the horizontal ones. The vertical tail attack needs both tail cores alive, the
            // horizontal one only the tail end.
            if (IsAvatarInArea(ArenaArea.NorthTriangle) || IsAvatarInArea(ArenaArea.SouthTriangle))
            {
                if (IsBeastPartAlive(tailCore) && IsBeastPartAlive(tailEndCore))
                    plan = "VTailAttack";
                else
                    plan = "VpawAttack";
            }
            else
            {
                if (IsBeastPartAlive(tailEndCore))
                    plan = "HtailAttack";
                else
                    plan = "HpawAttack";
            }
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
