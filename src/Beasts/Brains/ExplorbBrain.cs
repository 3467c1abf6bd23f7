/*
 * The Explorb always plans Spin. SetupTurn then picks new pose indices for the orb, inner and
 * outer layers, each different from last turn's when more than one pose exists. It fires triggers
 * with 1-based numbers and stores the picks so the next turn avoids repeating them.
 */
using UnityEngine;

namespace BeastBreaker.Beasts.Brains
{
    public class ExplorbBrain : BeastBrain
    {
        public int orbPoseCount   = 3;
        public int innerPoseCount = 3;
        public int outerPoseCount = 3;

        /// <summary>
        /// A value of -1 means no previous pose, so the first pick may be any index.
        /// </summary>
        private int lastOrb   = -1;
        private int lastInner = -1;
        private int lastOuter = -1;

        public override async System.Threading.Tasks.Task PlanTurn()
        {
            plan = "Spin";
        }

        public override async System.Threading.Tasks.Task SetupTurn()
        {
            if( plan == "Spin" )
            {
                int newOrb   = PickRandom( orbPoseCount, lastOrb );
                int newInner = PickRandom( innerPoseCount, lastInner );
                int newOuter = PickRandom( outerPoseCount, lastOuter );

                // Zero-based indices become 1-based trigger names, e.g. index 2 fires "Orb3".
                beast.animator.SetTrigger( $"Orb{newOrb + 1}" );
                beast.animator.SetTrigger( $"Inner{newInner + 1}" );
                beast.animator.SetTrigger( $"Outer{newOuter + 1}" );

                lastOrb   = newOrb;
                lastInner = newInner;
                lastOuter = newOuter;
            }
        }
        
        /// <summary>
        /// Random.Range with int arguments excludes the maximum, giving 0 to poseCount-1. The loop
        /// re-rolls until the value differs from skipValue, and a count of 1 or less returns 0 at
        /// once because no other value exists.
        /// </summary>
        private int PickRandom(int poseCount, int skipValue) {
            if( poseCount <= 1 ) {
                return 0;
            }
            int newVal = 0;
            do {
                newVal = UnityEngine.Random.Range(0, poseCount);
            } while(newVal == skipValue);
            return newVal;
        }
    }
}
