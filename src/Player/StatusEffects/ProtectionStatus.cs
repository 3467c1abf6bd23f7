/*
 * Blocks negative effects. Whenever a Negative status is added to the avatar, the trigger sound
 * plays and that status is removed one update later.
 */
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects {
	public class ProtectionStatus : StatusEffect {
		protected override void StartListeners() {
			avatar.onStatusEffectAdded += OnStatusEffectAdded;
		}

		protected override void StopListeners() {
			avatar.onStatusEffectAdded -= OnStatusEffectAdded;
		}

		private async Task OnStatusEffectAdded(StatusEffect statusEffect) {
			if (statusEffect.effectType != EffectType.Negative) {
				return;
			}
			
			PlayActivateSound();
			// Removal waits for the next update rather than running inside the add notification
			// that is still in progress.
			RemoveStatusNextFrame(statusEffect);

		}

		private async void RemoveStatusNextFrame(StatusEffect statusEffect) {
			await Await.NextUpdate();
			avatar.RemoveStatusEffect(statusEffect);
		}
	}
}
