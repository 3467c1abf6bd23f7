/*
 * Lowers damage while active by adding the negation of damageReduction to the run's damage
 * modifiers; the default of 1 adds -1.
 */
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	public class SappedStatus : StatusEffect
	{
		[SerializeField]
		private int damageReduction = 1;
		private AgnosticVariableModifier modifier;
		protected override void StartListeners()
		{
			modifier = AgnosticVariableModifier.Add(-damageReduction, 0);
			avatarState.damageModifiers.Add(modifier);
		}
		protected override void StopListeners() {
			avatarState.damageModifiers.Remove(modifier);
		}
	}
}
