/*
 * Adds the effect's value to the run's pickup radius modifiers and keeps that addend matched to
 * the value resource. On every change it copies the resulting amount and triggers an update of the
 * modifier list.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	public class IncreasePickupStatus : StatusEffect
	{
		private AgnosticVariableModifier modifier;
		protected override void StartListeners() {
			value.onChangeAmount += OnChangeValue;
			modifier = AgnosticVariableModifier.Add(value, 0);
			avatarState.pickupRadiusModifiers.Add(modifier);
		}
		protected override void StopListeners() {
			// Value is only null if Initialize never ran, in which case nothing was subscribed or
			// added.
			if (value == null) {
				return;
			}
			value.onChangeAmount -= OnChangeValue;
			avatarState.pickupRadiusModifiers.Remove(modifier);
		}

		private void OnChangeValue(ResourceChangeRecord record) {
			modifier.value = record.resultAmount;
			avatarState.pickupRadiusModifiers.TriggerUpdate();
		}
	}
}
