/*
 * Grants an extra action after being attacked. Any attack on the avatar sets a flag, plays the
 * sound and stamps RIPOSTE. At the next player turn start, actions are set to one above max before
 * the usual countdown runs.
 */
using System.Threading.Tasks;
using BeastBreaker.Entities.EntityStates;
using BeastBreaker.Records;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	public class RiposteStatus : StatusEffect {
		/// <summary>
		/// Set by any number of attacks and cleared once at turn start, so several attacks still
		/// give one bonus.
		/// </summary>
		private bool wasAttacked;
		protected override void StartListeners() {
			avatar.entity.onAttacked += OnAttacked;
		}
		protected override void StopListeners() {
			avatar.entity.onAttacked -= OnAttacked;
		}

		private async Task OnAttacked(AttackRecord record) {
			wasAttacked = true;
			PlayActivateSound();
			BBToolbox.I.stamps.Stamp("RIPOSTE",
				UnityEngine.Color.cyan,
				avatar.transform.position,
				BBToolbox.I.visualSettings.genericStamp,
				worldCam: null,
				uiCam: null,
				bounds: FightManager.I.arena.bounds);
		}

		protected override async Task OnPlayerTurnStart() {
			if (wasAttacked) {
				// SetAmount sets an absolute amount, so with max 3 the actions become 4 whatever
				// was left.
				await avatar.actions.SetAmount(avatar.actions.max + 1);
				wasAttacked = false;
			}
			await base.OnPlayerTurnStart();
		}
	}
}
