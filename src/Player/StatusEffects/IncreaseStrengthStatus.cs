/*
 * Adds the effect's value to the run's damage modifiers and tracks later changes to that value.
 * The trigger sound plays on start and on every increase.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using UnityAsync;

namespace BeastBreaker.Player.StatusEffects {
	public class IncreaseStrengthStatus : StatusEffect {
		private AgnosticVariableModifier modifier;
		protected override void StartListeners() {
			value.onChangeAmount += OnValueChanged;
			modifier = AgnosticVariableModifier.Add(value, 0);
			avatarState.damageModifiers.Add(modifier);
			PlayActivateSound();
		}
		protected override void StopListeners() {
			if (value != null) {
				value.onChangeAmount -= OnValueChanged;
			}
			avatarState.damageModifiers.Remove(modifier);
		}
		
		private void OnValueChanged(ResourceChangeRecord record) {
			// Only gains play the sound, so the per-turn loss stays silent.
			if (record.changeAmount > 0) {
				PlayActivateSound();
			}

			modifier.value = record.resultAmount;
		}
	}
}
