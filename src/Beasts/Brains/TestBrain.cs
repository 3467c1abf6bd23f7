/*
 * Picks a center, side or down attack from the avatar's area and plays it under a trigger prefixed
 * with "Play ", so plan "AttackLeft" fires "Play AttackLeft". The east and north triangles are
 * turned around.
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
    public class TestBrain : BeastBrain
    {
        private bool turnedAround;

        public override async Task PlanTurn()
        {
            turnedAround = IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.NorthTriangle);
            if (IsAvatarInArea(ArenaArea.CenterOfArena))
                plan = "AttackCenter";
            else if (IsAvatarInArea(ArenaArea.WestTriangle) || IsAvatarInArea(ArenaArea.EastTriangle))
                plan = "AttackLeft";
            else
                plan = "AttackDown";
        }

        public override async Task SetupTurn()
        {
            string trigger = "Play " + plan;
            beast.animator.SetTrigger(trigger);
            // The same value goes to both "Turned Around" and "TurnAround", so an animator
            // controller using either parameter name receives it.
            beast.animator.SetBool("Turned Around", turnedAround);
            beast.animator.SetBool("TurnAround", turnedAround);
        }

        public override async Task ResolveTurn()
        {
        }

        protected override void OnGainCondition(BeastCondition condition)
        {
        }
    }
}
