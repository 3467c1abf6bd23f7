/*
 * While the head core survives, the tutorial beast plays pose animations, and once it is destroyed
 * it switches to real side and upward attacks. The east and west triangles pick the side version
 * and anything else the upward one. The east and south triangles set TurnAround.
 */
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;

namespace BeastBreaker.Beasts.Brains
{
    public class TutorialBrain : BeastBrain
    {
        private bool turnAround;
        
        [RequireReference]
        public TileData headCore;

        public override async Task PlanTurn()
        {
            turnAround = IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.SouthTriangle);
            if (IsBeastPartAlive(headCore))
            {
                if (IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.WestTriangle))
                    plan = "TutPose";
                else
                    plan = "TutPoseUp";
            }
            else
            {
                if (IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.WestTriangle))
                    plan = "SideAttack";
                else
                    plan = "UpAttack";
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
