/*
 * Applies the chosen operation and value to the remaining steps of each projectile loaded on the
 * target avatar. It then adds the new remaining steps, converted to distance, to that projectile's
 * total distance. With the skip option set, projectiles whose total distance has already reached
 * maxSteps worth of distance are left alone.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ModifyRemainingStepsEffect : UniversalBattleAbilityEffect
    {
        [SerializeField]
        private ModifyOp op;
        [SerializeField]
        private AbilityVariableReference value;

        [SerializeField]
        private bool skipIfExceedsMaxSteps;

        [SerializeField]
        [ShowIfBool("skipIfExceedsMaxSteps")]
        private int maxSteps = 1000;

        protected override async Task Execute()
        {
            foreach (var projectile in targetAvatar.loadedProjectiles)
            {
                if (!skipIfExceedsMaxSteps || projectile.totalDistance < maxSteps * BBToolbox.I.gameSettings.stepSize)
                {
                    projectile.stepsRemaining = ModifyInt.Modify(projectile.stepsRemaining, op, value.currentValue);
                    // Example: with a step size of 1 and remaining steps set to 4, this line adds
                    // 4 to totalDistance.
                    projectile.totalDistance += projectile.stepsRemaining * BBToolbox.I.gameSettings.stepSize;
                }
            }
        }
    }
}
