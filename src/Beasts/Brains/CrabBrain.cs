/*
 * The crab brain picks an attack trigger from which claw cores are alive and which quadrants
 * contain the avatar, plus a turnAround flag that SetupTurn passes as the TurnAround bool. With
 * both claws dead it attacks left. With both alive and the avatar centered it attacks center.
 * Otherwise the west and north quadrant tests pick a bottom attack whose variant name depends on
 * which claw, if any, is missing.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Beasts.Conditions;

namespace BeastBreaker.Beasts.Brains
{
    public class CrabBrain : BeastBrain
    {
        private bool turnAround = false;
        
        [RequireReference] public TileData ClawRCore;
        [RequireReference] public TileData ClawLCore;

        public override async Task PlanTurn() {
            // It is cleared first because only some branches turn the crab around.
            turnAround = false;
            
            // With both claws dead, the plan is always AttackLeft, turned around only when the
            // avatar is in the east quadrant.
            if( !IsBeastPartAlive( ClawRCore ) && !IsBeastPartAlive( ClawLCore ) )
            {
                if( IsAvatarInArea( Arenas.ArenaArea.EastQuadrant ) )
                {
                    turnAround = true;
                }
                plan = "AttackLeft";
            }
            else if( IsBeastPartAlive( ClawRCore ) && IsBeastPartAlive( ClawLCore ) && IsAvatarInArea( Arenas.ArenaArea.CenterOfArena ) )
            {
                plan = "AttackCenter";
            }
            else if( !IsBeastPartAlive( ClawRCore ) )
            {
                // With the right claw dead: west plus north gives AttackBotRight2 turned, west
                // alone gives AttackBotLeft, north alone gives AttackBotLeft turned, and neither
                // gives AttackBotRight2.
                if( IsAvatarInArea( Arenas.ArenaArea.WestQuadrant ) )
                {
                    if( IsAvatarInArea( Arenas.ArenaArea.NorthQuadrant ) )
                    {
                        plan = "AttackBotRight2";
                        turnAround = true;
                    }
                    else
                    {
                        plan = "AttackBotLeft";
                    } 
                }
                else if( IsAvatarInArea( Arenas.ArenaArea.NorthQuadrant ) )
                {
                    plan = "AttackBotLeft";
                    turnAround = true;
                }
                else
                {
                    plan = "AttackBotRight2";
                }
            }
            else if( !IsBeastPartAlive( ClawLCore ) )
            {
                // Only the left claw is dead here, since the right-dead case was taken above. The
                // layout is the same, with the AttackBotRight and AttackBotLeft2 names.
                if( IsAvatarInArea( Arenas.ArenaArea.WestQuadrant ) )
                {
                    if( IsAvatarInArea( Arenas.ArenaArea.NorthQuadrant ) )
                    {
                        plan = "AttackBotRight";
                        turnAround = true;
                    }
                    else
                    {
                        plan = "AttackBotLeft2";
                    } 
                }
                else if( IsAvatarInArea( Arenas.ArenaArea.NorthQuadrant ) )
                {
                    plan = "AttackBotLeft2";
                    turnAround = true;
                }
                else
                {
                    plan = "AttackBotRight";
                }
            }
            else if( IsAvatarInArea( Arenas.ArenaArea.WestQuadrant ) )
            {
                // This is reached with both claws alive and the avatar outside the center. West
                // plus north gives AttackBotRight turned around, and west alone gives
                // AttackBotLeft.
                if( IsAvatarInArea( Arenas.ArenaArea.NorthQuadrant ) )
                {
                    plan = "AttackBotRight";
                    turnAround = true;
                }
                else
                {
                    plan = "AttackBotLeft";
                } 
            }
            else if( IsAvatarInArea( Arenas.ArenaArea.NorthQuadrant ) )
            {
                // The north quadrant without west turns the crab around for the left bottom
                // attack.
                plan = "AttackBotLeft";
                turnAround = true;
            }
            else
            {
                // This is the fallback when the avatar is in neither the west nor the north
                // quadrant, e.g. only the south or east.
                plan = "AttackBotRight";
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
