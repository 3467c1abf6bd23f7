/*
 * Passive effect that raises max health by amount on Apply and lowers it by the same amount on
 * Unapply. It passes GainDifference when gaining and NoChange when losing, so the two calls treat
 * current health differently.
 */
using BeastBreaker.Resources;

namespace BeastBreaker.Roguelike.Prototype
{
    public class IncreaseMaxHealthEffect : PassiveEffect
    {
        [UnityEngine.SerializeField]
        private int amount = 5;

        private GameState gameState => RoguelikeToolbox.I.gameState;

        public override void Apply()
        {
            gameState.runState.avatar.health.GainMax(amount, ResourceMaxBehaviour.GainDifference);
        }

        public override void Unapply()
        {
            gameState.runState.avatar.health.LoseMax(amount, ResourceMaxBehaviour.NoChange);
        }
    }
}
