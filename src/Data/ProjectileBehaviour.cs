/*
 * Editor-created asset of projectile tuning values: a bounce modification mode with its amount, a
 * start speed, an acceleration, and a pause after moving.
 */
using UnityEngine;
using XNode;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(fileName = "NewProjectileBehaviour", menuName = "Beast Breaker/Projectile Behaviour")]
    public class ProjectileBehaviour : ScriptableObject
    {
        public enum BounceMod
        {
            None,
            Add,
            Multiply,
            Set
        }
        
        public BounceMod bounceMod = BounceMod.None;
        /// <summary>
        /// The amount is tied to bounceMod, whose default of None selects no modification.
        /// </summary>
        [HideIfEnum("bounceMod", "None")]
        public float bounceModAmount = 0;
        public float startSpeed = 5000.0f;
        public float accelSpeed = 10000.0f;
        public float postMovePause = 0.2f;
    }
}
