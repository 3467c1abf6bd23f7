/*
 * Plans the turtle's attack from the avatar's area and from a turn counter that periodically
 * allows a head retract while both shell cores survive. SetupTurn fires the plan, sets TurnAround
 * and advances the counter, so it must follow each PlanTurn.
 */
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.Brains
{
    public class TurtleBrain : BeastBrain
    {
        private bool turnAround;
        private int turnCount;
        /// <summary>
        /// -1 is the start state and the state right after a retract; 0 means waiting and 1 means a
        /// retract is due.
        /// </summary>
        private int readyRetract = -1;

        [RequireReference]
        public TileData headCore;
        [RequireReference]
        public TileData shellLCore;
        [RequireReference]
        public TileData shellRCore;

        public override async Task PlanTurn()
        {
            turnAround = IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.SouthTriangle);
            Debug.Log("Turn around: " + turnAround);
            Debug.Log("Turn Count: " + turnCount);
            // Traced from the start, plan 1 moves -1 to 0, plan 2 sees turnCount 1 and waits, and
            // plan 3 sees 2 and sets 1. After a retract, the reset to -1 uses up one plan, so
            // retracts recur every second turn. A due retract blocked by the center attack or a
            // dead shell core stays due.
            if (readyRetract == -1)
            {
                readyRetract = 0;
            }
            else if (turnCount % 2 == 0)
            {
                readyRetract = 1;
                Debug.Log("Ready to retract!");
            }

            if (IsAvatarInArea(ArenaArea.CenterOfArena))
                plan = "AttackCenter";
            else if (readyRetract == 1 &&
                IsBeastPartAlive(shellLCore) && IsBeastPartAlive(shellRCore))
            {
                turnAround = false;
                plan = "HeadRetract";
                readyRetract = -1;
            }
            else if (IsAvatarInArea(ArenaArea.NorthTriangle))
            {
                if (IsAvatarInArea(ArenaArea.EastQuadrant))
                    plan = "AttackUp_R";
                else
                    plan = "AttackUp_L";
            }
            else if (IsAvatarInArea(ArenaArea.SouthTriangle))
            {
                // The south test is the reverse of the north one, matching the turned-around south
                // attacks.
                if (IsAvatarInArea(ArenaArea.WestQuadrant))
                    plan = "AttackUp_R";
                else
                    plan = "AttackUp_L";
            }
            else
                plan = "AttackLeft";
        }

        public override async Task SetupTurn()
        {
            beast.animator.SetTrigger(plan);
            beast.animator.SetBool("TurnAround", turnAround);
            turnCount++;
        }

        public override async Task ResolveTurn()
        {
        }

        protected override void OnGainCondition(BeastCondition condition)
        {
        }
    }
}
