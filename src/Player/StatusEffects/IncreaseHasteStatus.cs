/*
 * Adds a multiply-by-1.5 modifier to the run's avatar step modifiers while active, and removes
 * that same instance on stop so other modifiers stay in place.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	public class IncreaseHasteStatus : StatusEffect
	{
		private AgnosticVariableModifier modifier;
		protected override void StartListeners()
		{
			modifier = AgnosticVariableModifier.Multiply(1.5f, 0);
			avatarState.avatarStepModifiers.Add(modifier);
		}
		protected override void StopListeners()
		{
			avatarState.avatarStepModifiers.Remove(modifier);
		}
	}
}
