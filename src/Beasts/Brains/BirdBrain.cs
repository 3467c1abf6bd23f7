/*
 * The bird brain picks an attack name from the avatar's arena area and whether either bottom leg
 * core is alive. SetupTurn fires that name as an animator trigger and sets the TurnAround bool, so
 * PlanTurn must run first for both values to be current.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Beasts.Conditions;

namespace BeastBreaker.Beasts.Brains
{
    public class BirdBrain : BeastBrain
    {
        private bool turnAround = false;

        [RequireReference] public TileData coreLegBotR;
        [RequireReference] public TileData coreLegBotL;

        public override async Task PlanTurn()
        {
            // This is decided apart from the plan: true whenever the avatar is in the east or
            // north triangle.
            turnAround = IsAvatarInArea( Arenas.ArenaArea.EastTriangle ) || IsAvatarInArea( Arenas.ArenaArea.NorthTriangle );

            // Branch order decides ties. With the avatar in the center and a leg alive,
            // AttackCenter wins over a side attack. Center with both legs dead falls through;
            // outside the side triangles it becomes AttackBottom if the right leg lives, else
            // AttackBottom2.
            if( IsAvatarInArea( Arenas.ArenaArea.CenterOfArena ) && (IsBeastPartAlive( coreLegBotR ) || IsBeastPartAlive( coreLegBotL )) )
            {
                plan = "AttackCenter";
            }
            else if( IsAvatarInArea( Arenas.ArenaArea.WestTriangle ) || IsAvatarInArea( Arenas.ArenaArea.EastTriangle ) )
            {
                plan = "AttackSide";
            }
            else if( IsBeastPartAlive( coreLegBotR ) )
            {
                plan = "AttackBottom";
            }
            else
            {
                plan = "AttackBottom2";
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
