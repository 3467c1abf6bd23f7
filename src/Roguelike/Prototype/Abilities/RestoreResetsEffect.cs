/*
 * Restores the run avatar's resets when the effect runs, reading game state from
 * RoguelikeToolbox.I. It either refills resets to their maximum or adds the current value of the
 * amount variable.
 */
using BeastBreaker.Roguelike.Prototype.Data;
using BeastBreaker.Roguelike.Prototype.States;
using BeastBreaker.Shared;
using BeastBreaker.Shared.Event;
using UnityEngine;
using XNode;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public class RestoreResetsEffect : MapAbilityEffect
    {
        [HideIfBool(nameof(fullRestore))]
        public AbilityVariableReference amount = new AbilityVariableReference(AbilityVariableReference.Mode.Variable);

        public bool fullRestore;

        public override void Run()
        {
            var gameState = RoguelikeToolbox.I.gameState;

            // A full restore returns early, so the amount variable is not read in that case.
            if (fullRestore)
            {
                gameState.runState.avatar.resets.FillToMax();
                return;
            }

            gameState.runState.avatar.resets.Gain(amount.currentValue);
        }
    }
}
