/*
 * Passive effect that scales avatar steps while it is applied. Apply adds a multiplying modifier
 * to the step group, and Unapply removes that stored instance.
 */
namespace BeastBreaker.Roguelike.Prototype
{
    public class IncreaseAvatarStepsEffect : PassiveEffect
    {
        [UnityEngine.SerializeField]
        private float multiplier = 0.5f;

        private BeastBreaker.Data.AgnosticVariableModifier modifier;
        
        private AvatarState avatarState => RoguelikeToolbox.I.gameState.runState.avatar;

        public override void Apply()
        {
            // The factor is 1 + multiplier, so 0.5 gives 1.5 times the steps.
            modifier = BeastBreaker.Data.AgnosticVariableModifier.Multiply(1 + multiplier, 0);
            avatarState.avatarStepModifiers.Add(modifier);
        }

        public override void Unapply()
        {
            avatarState.avatarStepModifiers.Remove(modifier);
        }
    }
}
