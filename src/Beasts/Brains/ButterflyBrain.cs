/*
 * The butterfly brain picks an attack from the avatar's arena area and which of its four wing
 * cores are still alive. SetupTurn sends that plan as an animator trigger along with the
 * TurnAround bool, so PlanTurn must run first.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Beasts.Conditions;

namespace BeastBreaker.Beasts.Brains
{
    public class ButterflyBrain : BeastBrain
    {

        private bool turnAround = false;

        [RequireReference] public TileData WingTopRightCore;
        [RequireReference] public TileData WingTopLeftCore;
        [RequireReference] public TileData WingBotRightCore;
        [RequireReference] public TileData WingBotLeftCore;

        public override async Task PlanTurn()
        {
            // It is reset every turn because only the AttackBottom branch sets it.
            turnAround = false;
            
            // This is checked first: in the north or south triangle with both bottom wing cores
            // alive, the bottom attack is chosen, turning around only for north.
            if( ( IsAvatarInArea( Arenas.ArenaArea.NorthTriangle ) || IsAvatarInArea( Arenas.ArenaArea.SouthTriangle ) ) &&
                IsBeastPartAlive( WingBotLeftCore ) && IsBeastPartAlive( WingBotRightCore ) )
            {
                plan = "AttackBottom";
                turnAround = IsAvatarInArea( Arenas.ArenaArea.NorthTriangle );
            }
            else if( ( IsAvatarInArea( Arenas.ArenaArea.NorthQuadrant ) || IsAvatarInArea( Arenas.ArenaArea.WestQuadrant ) ) &&
                     IsBeastPartAlive( WingTopLeftCore ) )
            {
                // The north or west quadrant needs the top-left core, and the south or east
                // quadrant needs the top-right core.
                plan = "AttackTopLeft";
            }
            else if( ( IsAvatarInArea( Arenas.ArenaArea.SouthQuadrant ) || IsAvatarInArea( Arenas.ArenaArea.EastQuadrant ) ) &&
                     IsBeastPartAlive( WingTopRightCore ) )
            {
                plan = "AttackTopRight";
            }
            else
            {
                // This is reached when no area matches a live wing, e.g. the avatar is in the
                // north quadrant but WingTopLeftCore is dead.
                plan = "AttackAll";
            }
        }

        public override async Task SetupTurn()
        {
            beast.animator.SetTrigger( plan );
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
