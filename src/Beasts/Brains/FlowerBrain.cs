/*
 * The flower brain measures the fraction of its scales not yet popped and logs the count and
 * fraction. It then picks an animation for the avatar's area: an attack when less than 40% of the
 * scales remain, otherwise a pose. SetupTurn fires the plan as a trigger.
 */
using System.Threading.Tasks;
using UnityEngine;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Beasts.Conditions;

namespace BeastBreaker.Beasts.Brains
{
    public class FlowerBrain : BeastBrain
    {
        private int scaleCount;
        private float scalePercent;

        public override async Task PlanTurn()
        {
            // For example, 10 scales with 7 popped gives a count of 3 and a fraction of 0.3, which
            // is below 0.4, so the flower attacks. With no scales, 0f/0f is NaN and every < 0.4f
            // test is false, so a pose is chosen.
            scaleCount = beast.allScales.Count - beast.poppedScales.Count;
            Debug.Log("Scale Count: " + scaleCount.ToString());
            scalePercent = (float)scaleCount / (float)beast.allScales.Count;
            Debug.Log("Percent remaining: " + scalePercent.ToString());

            // The west quadrant and the fallback share Bottom_Pose but differ in which attack they
            // use.
            if (IsAvatarInArea( Arenas.ArenaArea.CenterOfArena ) ) 
            {
                if(scalePercent < 0.4f)
                {
                    plan = "Center_Attack";
                }
                else
                plan = "Center_Pose";
                
            } 
            else if(IsAvatarInArea( Arenas.ArenaArea.NorthQuadrant))
            {if(scalePercent < 0.4f)
                {
                    plan = "TopLeft_Attack";
                }
                else
                plan = "Top_Pose";
            }
            else if(IsAvatarInArea(Arenas.ArenaArea.WestQuadrant))
            {if(scalePercent < 0.4f)
                {
                    plan = "BottomLeft_Attack";
                }
                else
                plan = "Bottom_Pose";
            }
            else
            {
                if(scalePercent < 0.4f)
                {
                    plan = "BottomRight_Attack";
                }
                else
                plan = "Bottom_Pose";
            }
        }

        public override async Task SetupTurn()
        {
            beast.animator.SetTrigger(plan);
        }

        public override async Task ResolveTurn()
        {
            
        }

        protected override void OnGainCondition(BeastCondition condition)
        {
            
        }
    }
}
