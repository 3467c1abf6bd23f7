/*
 * Cancels attacks. Each attack on the avatar's entity has its damage set to zero, then the trigger
 * sound plays and a cyan PARRIED stamp appears at the avatar, kept within the arena bounds.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityAsync;

namespace BeastBreaker.Player.StatusEffects {
	public class ParryStatus : StatusEffect {
		protected override void StartListeners() {
			avatar.entity.onAttacked += OnAttacked;
		}

		protected override void StopListeners() {
			avatar.entity.onAttacked -= OnAttacked;
		}

		private async Task OnAttacked(AttackRecord record) {
			await record.damage.SetAmount(0);
			PlayActivateSound();
			BBToolbox.I.stamps.Stamp("PARRIED",
				UnityEngine.Color.cyan,
				avatar.transform.position,
				BBToolbox.I.visualSettings.genericStamp,
				worldCam: null,
				uiCam: null,
				bounds: FightManager.I.arena.bounds);
		}
	}
}
