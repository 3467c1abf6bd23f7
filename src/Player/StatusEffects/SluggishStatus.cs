/*
 * Adds a multiply-by-0.5 modifier to the run's avatar step modifiers while active, and removes
 * that same instance on stop.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	public class SluggishStatus : StatusEffect
	{
		private AgnosticVariableModifier modifier;
		protected override void StartListeners()
		{
			modifier = AgnosticVariableModifier.Multiply(0.5f, 0);
			avatarState.avatarStepModifiers.Add(modifier);
		}
		protected override void StopListeners()
		{
			avatarState.avatarStepModifiers.Remove(modifier);
		}
	}
}
