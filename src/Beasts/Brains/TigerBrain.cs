/*
 * Plans the tiger's attack from the avatar's area and whether the pelvis core survives. SetupTurn
 * fires it as an animator trigger with a "Turned Around" flag, which is never set at the center.
 */
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;

namespace BeastBreaker.Beasts.Brains
{
    public class TigerBrain : BeastBrain
    {
        private bool turnedAround;

        [RequireReference] public TileData corePelvis;
        
        public override async Task PlanTurn()
        {
            turnedAround = !IsAvatarInArea(ArenaArea.CenterOfArena) &&
                           (IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.NorthTriangle));
            // The unbraced else after CenterAttack binds to the pelvis check, and the following
            // else if binds to the center check. A dead pelvis switches the center attack to
            // CenterAttack2.
            if (IsAvatarInArea(ArenaArea.CenterOfArena))
                if(IsBeastPartAlive(corePelvis))
                    plan = "CenterAttack";
                else
                    plan = "CenterAttack2";
            else if (IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.WestTriangle))
                plan = "SideRush";
            else
                plan = "BottomBat";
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

        protected override void OnGainCondition(BeastCondition condition)
        {
        }
    }
}
