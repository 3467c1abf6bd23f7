/*
 * Map effect that raises the run avatar's maximum health by the referenced amount, using the
 * GainDifference max behaviour.
 */
using BeastBreaker.Battle.Abilities;
using BeastBreaker.Resources;
using BeastBreaker.Systems;
using UnityEngine;
using UnityEngine.Serialization;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public class GainMaxHealthEffect : MapAbilityEffect
    {
        /// <summary>
        /// Starts in Variable mode with no variable assigned, so one must be set in the inspector.
        /// </summary>
        public AbilityVariableReference amount = new (AbilityVariableReference.Mode.Variable);

        public override void Run()
        {
            RoguelikeToolbox.I.gameState.runState.avatar.health.GainMax(amount.currentValue, ResourceMaxBehaviour.GainDifference);
        }
    }
}
