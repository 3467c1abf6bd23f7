/*
 * Passive effect that adds a flat amount to the avatar's pickup radius while applied. Apply builds
 * the additive modifier and keeps it in a field, so Unapply removes that same instance from the
 * group.
 */
namespace BeastBreaker.Roguelike.Prototype
{
    public class IncreasePickupRadiusEffect : PassiveEffect
    {
        [UnityEngine.SerializeField]
        private int amount = 1;

        private BeastBreaker.Data.AgnosticVariableModifier modifier;

        private AvatarState avatarState => RoguelikeToolbox.I.gameState.runState.avatar;

        public override void Apply()
        {
            modifier = BeastBreaker.Data.AgnosticVariableModifier.Add(amount);
            avatarState.pickupRadiusModifiers.Add(modifier);
        }

        public override void Unapply()
        {
            avatarState.pickupRadiusModifiers.Remove(modifier);
        }
    }
}
