/*
 * The frog brain croaks once at each health threshold, spits when there are no status fields, and
 * otherwise sends HopDown then AttackSide. SetupTurn clears the flip constraint, sets the flips
 * for the plan and fires animator triggers. It also registers blink triggers on the eyes and tells
 * the tile transitioner which axes changed. After each resolve it resurrects every croaker tile
 * without waiting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using UnityEngine;
using UnityAsync;
using BeastBreaker.Animation;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Data;

namespace BeastBreaker.Beasts.Brains
{
    public class FrogBrain : BeastBrain
    {
        public TileData mainCore;
        public TileData leftEye;
        public TileData rightEye;
        public TileData attackSideFoot;
        public TileData sideSwipeFootR;
        public TileData sideSwipeFootL;
        /// <summary>
        /// Resurrect is called on each of these after every resolve.
        /// </summary>
        public List<TileData> croakers;
        public FlipConstraint flipConstraint;
        public TooltipData tooltipData;

        /// <summary>
        /// This counts the health thresholds (60%, 30%, 10%) that have already caused a croak, from
        /// 0 to 3, so each threshold croaks only once.
        /// </summary>
        private int croakCount = 0;

        public override async Task PlanTurn()
        {
            // croakCount jumps to the lowest threshold passed. For example, at 0.25 health with
            // count 0 the last clause fires and count becomes 2. A later turn at 0.2 then matches
            // no clause and does not croak again until health drops below 0.1.
            if( ( mainCore.entity.health.percent < 0.1f && croakCount == 2) ||
                ( mainCore.entity.health.percent < 0.3f && croakCount == 1) ||
                ( mainCore.entity.health.percent < 0.6f && croakCount == 0) )
            {
                plan = "Croak"; 
                if( mainCore.entity.health.percent < 0.1f ) {
                    croakCount = 3;
                } else if( mainCore.entity.health.percent < 0.3f ) {
                    croakCount = 2;
                } else if( mainCore.entity.health.percent < 0.6f ) {
                    croakCount = 1;
                }
            }
            else if( GetStatusFieldCount() == 0 )
            {
                // This is checked before the hop logic, so an empty status field count forces a
                // spit even right after HopDown.
                plan = "Spit";
            }
            else if( plan == "HopDown" ) 
            {
                // Because plan survives between turns, a HopDown is always followed by AttackSide
                // unless a croak or spit takes priority.
                plan = "AttackSide";
            }
            else if( IsAvatarInArea( Arenas.ArenaArea.NorthTriangle ) || IsAvatarInArea( Arenas.ArenaArea.SouthTriangle ) ) 
            {
                plan = "HopDown";
            }
            else 
            {
                plan = "AttackSide";
            }
        }

        public override async Task SetupTurn()
        {
            // The old flip state is saved so the transitioner can be told which axes change once
            // the new flips are set.
            bool hStatus = flipConstraint.data.flipHorizontally;
            bool vStatus = flipConstraint.data.flipVertically;
            flipConstraint.data.flipHorizontally = false;
            flipConstraint.data.flipVertically = false;
            // Both Open triggers fire every turn, whatever the plan.
            beast.animator.SetTrigger("Open Left");
            beast.animator.SetTrigger("Open Right");
            if( plan == "Croak" )
            {
                if( IsAvatarInArea( Arenas.ArenaArea.WestQuadrant ) )
                {
                    flipConstraint.data.flipHorizontally = true;
                }
                beast.animator.SetTrigger("Play Croak");
            }
            else if( plan == "AttackSide" )
            {
                if( IsAvatarInArea( Arenas.ArenaArea.WestQuadrant ) )
                {
                    flipConstraint.data.flipHorizontally = true;
                }
                if( IsBeastPartAlive( attackSideFoot ) ) 
                {
                    beast.animator.SetTrigger("Play AttackSide");
                }
                else if( IsBeastPartAlive( sideSwipeFootR ) || IsBeastPartAlive( sideSwipeFootL ) )
                {
                    beast.animator.SetTrigger("Play SideSwipe");
                }
                else 
                {
                    // With every attacking foot dead it croaks instead, and plan is rewritten so
                    // it reflects what was played.
                    beast.animator.SetTrigger("Play Croak");
                    plan = "Croak";
                }
            }
            else if( plan == "HopDown" )
            {
                if( IsAvatarInArea( Arenas.ArenaArea.NorthQuadrant ) )
                {
                    flipConstraint.data.flipVertically = true;
                }
                beast.animator.SetTrigger("Play HopDown");
            }
            else
            {
                // This branch covers Spit and any other plan value; it flips both axes for the
                // south or west triangle.
                if( IsAvatarInArea( Arenas.ArenaArea.SouthTriangle ) || IsAvatarInArea( Arenas.ArenaArea.WestTriangle ) )
                {
                    flipConstraint.data.flipVertically = true;
                    flipConstraint.data.flipHorizontally = true;
                }
                beast.animator.SetTrigger("Play Spit");
            }   

            // Unity's object test skips an unassigned or destroyed eye. AddTrigger runs again
            // every turn but reuses the existing TriggerTile and replaces its callback, so blinks
            // do not stack. OnDamageDirectly is used, and the tile material is not overridden.
            if( leftEye ) {
                AddTrigger( leftEye,  async () => {
                    beast.animator.SetTrigger("Blink Left");
                    await Await.Seconds( 0.5f );
                }, tooltipData, TriggerCondition.OnDamageDirectly, false );
            }

            if( rightEye ) {
                AddTrigger( rightEye, async () => {
                    beast.animator.SetTrigger("Blink Right");
                    await Await.Seconds( 0.5f );
                }, tooltipData, TriggerCondition.OnDamageDirectly, false );
            }

            // Each flag is true only when that axis changed this turn; e.g. horizontal true before
            // and false now sets flipHorizontal to true.
            beast.tileTransitioner.flipHorizontal = hStatus != flipConstraint.data.flipHorizontally;
            beast.tileTransitioner.flipVertical = vStatus != flipConstraint.data.flipVertically;
        }

        public override async Task ResolveTurn()
        {
            
        }

        /// <summary>
        /// Both flags are cleared without updating tileTransitioner.
        /// </summary>
        public override void Unflip() {
            flipConstraint.data.flipHorizontally = false;
            flipConstraint.data.flipVertically = false;
        }

        protected override void OnPostResolve() {
            // FireAndForget starts each Resurrect without awaiting it, so this hook returns at
            // once.
            foreach( var tile in croakers )
            {
                Galnefen.AsyncUtils.FireAndForget( () => tile.entity.Resurrect() );
            }
        }

        protected override void OnGainCondition(BeastCondition condition)
        {
            
        }
    }
}
