/*
 * Picks the beast's attack for each turn as an animator trigger name and fires it. PlanTurn
 * chooses a directional core attack when the avatar stands in the area of a living core. Otherwise
 * it falls back to a spin or a random core attack, and it stores the choice in plan. SetupTurn
 * must run after PlanTurn, since it passes plan straight to the animator.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Beasts;
using BeastBreaker.Arenas;

namespace BeastBreaker.Beasts.Brains
{
    public class AngelBrain : BeastBrain
    {
        /// <summary>
        /// The four directional cores; while a core is alive it can fire its own attacks, and its
        /// second attack joins the fallback pool.
        /// </summary>
        public TileData topCore;
        public TileData bottomCore;
        public TileData leftCore;
        public TileData rightCore;
        /// <summary>
        /// While any of these is alive, the spin attack is the fallback.
        /// </summary>
        public List<TileData> wingBarrierCores;

        /// <summary>
        /// Returns true at the first living core; an empty list gives false.
        /// </summary>
        private bool IsAnyWingCoreAlive()
        {
            foreach (TileData core in wingBarrierCores)
            {
                if (IsBeastPartAlive(core))
                {
                    return true;
                }
            }
            return false;
        }

        #region Brain Logic

        public override async Task PlanTurn()
        {
            // Cleared first so the empty check after the branches can tell that no directional
            // branch matched.
            plan = "";

            int numCoresAlive = 0;
            // Fallback pool: the second attack of every living core, in top, bottom, left, right
            // order.
            List<string> attackOptions = new List<string>();
            if (IsBeastPartAlive(topCore))
            {
                numCoresAlive++;
                attackOptions.Add("TopCoreAttack2");
            }
            if (IsBeastPartAlive(bottomCore))
            {
                numCoresAlive++;
                attackOptions.Add("BottomCoreAttack2");
            }
            if (IsBeastPartAlive(leftCore))
            {
                numCoresAlive++;
                attackOptions.Add("LeftCoreAttack2");
            }
            if (IsBeastPartAlive(rightCore))
            {
                numCoresAlive++;
                attackOptions.Add("RightCoreAttack2");
            }

            // Branches are tried top, bottom, right, left, and the first match wins. A core reacts
            // to the avatar in its triangle, or in its wider quadrant once two or fewer cores
            // remain. For example, with only top and left alive and the avatar in the north
            // quadrant but outside the north triangle, the top branch still fires.
            if (IsBeastPartAlive(topCore) &&
                (IsAvatarInArea(ArenaArea.NorthTriangle) ||
                (numCoresAlive <= 2 && IsAvatarInArea(ArenaArea.NorthQuadrant))))
            {
                // With all four cores alive only the first attack is used; once any core falls, a
                // coin flip may pick the second.
                if (numCoresAlive == 4)
                {
                    plan = "TopCoreAttack1";
                }
                else
                {
                    plan = VoHelp.CoinFlip() ? "TopCoreAttack1" : "TopCoreAttack2";
                }
            }
            else if (IsBeastPartAlive(bottomCore) &&
                (IsAvatarInArea(ArenaArea.SouthTriangle) ||
                (numCoresAlive <= 2 && IsAvatarInArea(ArenaArea.SouthQuadrant))))
            {
                if (numCoresAlive == 4)
                {
                    plan = "BottomCoreAttack1";
                }
                else
                {
                    plan = VoHelp.CoinFlip() ? "BottomCoreAttack1" : "BottomCoreAttack2";
                }
            }
            else if (IsBeastPartAlive(rightCore) &&
                (IsAvatarInArea(ArenaArea.EastTriangle) ||
                (numCoresAlive <= 2 && IsAvatarInArea(ArenaArea.EastQuadrant))))
            {
                if (numCoresAlive == 4)
                {
                    plan = "RightCoreAttack1";
                }
                else
                {
                    plan = VoHelp.CoinFlip() ? "RightCoreAttack1" : "RightCoreAttack2";
                }
            }
            else if (IsBeastPartAlive(leftCore) &&
                (IsAvatarInArea(ArenaArea.WestTriangle) ||
                (numCoresAlive <= 2 && IsAvatarInArea(ArenaArea.WestQuadrant))))
            {
                if (numCoresAlive == 4)
                {
                    plan = "LeftCoreAttack1";
                }
                else
                {
                    plan = VoHelp.CoinFlip() ? "LeftCoreAttack1" : "LeftCoreAttack2";
                }
            }

            // No directional match: spin while a wing core lives, otherwise a random second attack
            // of a living core.
            if (plan == "")
            {
                if (IsAnyWingCoreAlive())
                {
                    plan = "SpinAttack";
                }
                else
                {
                    plan = attackOptions.PickRandom();
                }
            }
        }

        public override async Task SetupTurn()
        {
            // The plan string is used unchanged as the animator trigger name.
            string trigger = plan;
            beast.animator.SetTrigger(trigger);
        }

        public override async Task ResolveTurn()
        {
        }

        #endregion
    }
}
