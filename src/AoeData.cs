/*
 * Holds the settings for spawning an area-of-effect prefab, plus a running scale multiplier.
 * ResetScale sets the multiplier to 1, or to the ability's "Scale" variable when useScaleVariable
 * is set. ModScale multiplies it, so a reset must come before a run of ModScale calls.
 */
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker
{
    [System.Serializable]
    public class AoeData
    {
        public AreaOfEffect prefab;
        public AoeBehavior behavior;
        [ShowIfEnum(nameof(behavior), nameof(AoeBehavior.StepInterval))]
        public AbilityVariableReference stepInterval;

        public bool useScaleVariable;

        public float scale => currentScale;

        private float currentScale = 1f;

        public AoeData(AreaOfEffect prefab, AoeBehavior behavior = AoeBehavior.FirstBounce, int stepInterval = 0)
        {
            this.prefab = prefab;
            this.behavior = behavior;
            this.stepInterval = new AbilityVariableReference(stepInterval);
        }

        public void ResetScale(Ability ability)
        {
            if (!useScaleVariable)
            {
                currentScale = 1f;
                return;
            }

            currentScale = ability.GetVariable("Scale").currentValue;
        }

        /// <summary>
        /// The factor compounds: after a reset to 1, ModScale(2) then ModScale(0.5) leaves scale at
        /// 1.
        /// </summary>
        public void ModScale(float modAmount)
        {
            currentScale *= modAmount;
        }
    }
}
