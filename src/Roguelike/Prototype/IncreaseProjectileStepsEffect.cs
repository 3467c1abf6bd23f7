/*
 * Passive effect that adds a multiplying modifier to the avatar's projectile step group on Apply
 * and removes that stored instance on Unapply.
 */
namespace BeastBreaker.Roguelike.Prototype
{
    /// <summary>
    /// Passive that scales projectile steps by 1 + multiplier; 0.5 gives 1.5 times the steps.
    /// </summary>
    public class IncreaseProjectileStepsEffect : PassiveEffect
    {
        [UnityEngine.SerializeField]
        private float multiplier = 0.5f;

        /// <summary>
        /// Holds the modifier made by Apply; Unapply removes this exact instance, so it has to run
        /// after Apply.
        /// </summary>
        private BeastBreaker.Data.AgnosticVariableModifier modifier;

        private AvatarState avatarState => RoguelikeToolbox.I.gameState.runState.avatar;

        public override void Apply()
        {
            modifier = BeastBreaker.Data.AgnosticVariableModifier.Multiply(1 + multiplier);
            avatarState.projectileStepModifiers.Add(modifier);
        }

        public override void Unapply()
        {
            avatarState.projectileStepModifiers.Remove(modifier);
        }
    }
}
