/*
 * Map effect that heals the run avatar, either fully or by the referenced amount; when fullRestore
 * is set, amount is hidden in the inspector and is not read.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public class RestoreHealthEffect : MapAbilityEffect
    {
        public bool fullRestore;
        
        [HideIfBool(nameof(fullRestore))]
        public AbilityVariableReference amount = new AbilityVariableReference(AbilityVariableReference.Mode.Variable);

        public override void Run()
        {
            var gameState = RoguelikeToolbox.I.gameState;
            if (fullRestore) {
                gameState.runState.avatar.HealFully();
            }
            else {
                gameState.runState.avatar.Heal(amount.currentValue);
            }
        }
    }
}
