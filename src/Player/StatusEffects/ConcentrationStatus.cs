/*
 * While active, adds a Set modifier with value 0 to the run's charge modifiers, and removes that
 * same instance when listeners stop.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects {
	public class ConcentrationStatus : StatusEffect {
		private AgnosticVariableModifier modifier;
		protected override async void StartListeners() {
			modifier = AgnosticVariableModifier.Set(0f, 0);
			avatarState.chargeModifiers.Add(modifier);
		}
		protected override async void StopListeners() {
			avatarState.chargeModifiers.Remove(modifier);
		}
	}
}
