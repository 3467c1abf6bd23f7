/*
 * Turns damage into block. Each time the avatar's entity is damaged, it gains block equal to the
 * damage applied, and then the trigger sound plays.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityAsync;

namespace BeastBreaker.Player.StatusEffects {
	public class HardenedStatus : StatusEffect {
		protected override void StartListeners() {
			avatar.entity.onDamaged += OnDamaged;
		}
		protected override void StopListeners() {
			avatar.entity.onDamaged -= OnDamaged;
		}

		private async Task OnDamaged(DamageRecord record) {
			await avatar.entity.block.Gain(record.damageApplied);
			PlayActivateSound();
		}
	}
}
