/*
 * Runs one modal inventory session as an awaitable task. Resolve snapshots the run's equipped and
 * sideboard lists, has the view fill itself and open, then polls until the view raises continue or
 * cancel. While the view is open, its equip and sideboard events write straight into the live run
 * inventory, so edits apply at once. Cancel puts the snapshots back after the view closes. The
 * returned bool is true unless the player cancelled, and the handlers are hooked only while this
 * component is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using BeastBreaker.Player.Abilities;
using UnityAsync;

namespace BeastBreaker.Roguelike.Prototype {
	public class InventoryMenuController : MonoBehaviour {

		public InventoryMenuView view;
		private bool didFinish;
		private bool didCancel;
		/// <summary>
		/// Copies taken at the start of each Resolve, read only when the session is cancelled.
		/// </summary>
		private VoList<WeaponPart> savedEquipment;
		private VoList<WeaponPart> savedSideboard;

		private void OnEnable() {
			view.onContinue += OnContinue;
			view.onCancel += OnCancel;
			view.onEquipWeapon += OnEquipWeapon;
			view.onSideboardWeapon += OnSideboardWeapon;
		}

		private void OnDisable() {
			view.onContinue -= OnContinue;
			view.onCancel -= OnCancel;
			view.onEquipWeapon -= OnEquipWeapon;
			view.onSideboardWeapon -= OnSideboardWeapon;
		}

		public async Task Resolve() {
			await Resolve(InventoryBehavior.Default);
		}

		public async Task ResolveViewOnly() {
			await Resolve(InventoryBehavior.ViewOnly);
		}

		public async Task<bool> ResolveAddParts(params WeaponPart[] newParts) {
			return await Resolve(InventoryBehavior.AddParts, newParts.ToList());
		}

		public async Task<bool> Resolve(InventoryBehavior behavior, List<WeaponPart> newParts = null) {
			// Both flags are reset on every call, so one controller can run successive sessions.
			didFinish = false;
			didCancel = false;

			var gameState = RoguelikeToolbox.I.gameState;

			savedEquipment = new VoList<WeaponPart>(gameState.runState.inventory.equippedWeapons);
			savedSideboard = new VoList<WeaponPart>(gameState.runState.inventory.sideWeapons);


			view.ShowInventory(gameState, behavior, newParts);

			await view.Open();

			// Resumes once either view callback has set its flag; if both were set, the cancel
			// branch below still runs.
			await Await.Until(() => { return didFinish || didCancel; });

			await view.Close();

			// On cancel the snapshots are copied back into the live lists, so listeners of those
			// lists (the HUD) hear the change and stay subscribed to the run's lists.
			if (didCancel) {
				gameState.runState.inventory.equippedWeapons.Clear();
				gameState.runState.inventory.sideWeapons.Clear();
				gameState.runState.inventory.equippedWeapons.AddRange(savedEquipment);
				gameState.runState.inventory.sideWeapons.AddRange(savedSideboard);
			}

			return !didCancel;
		}

		private void OnContinue() {
			didFinish = true;
		}

		private void OnCancel() {
			didCancel = true;
		}

		private void OnEquipWeapon(WeaponPart weaponPart, int index) {
			// The view shows equippedWeapons[0] as the hilt and builds loadout targets from the
			// entries after it, so target index i maps to list index i+1. For example, with [hilt,
			// A, null], target 1 is the empty slot and writes to equippedWeapons[2].
			RoguelikeToolbox.I.gameState.runState.inventory.equippedWeapons[index+1] = weaponPart;
		}

		private void OnSideboardWeapon(WeaponPart weaponPart, int index) {
			// Each sideWeapons entry, null included, gets one sideboard spot in order, so the
			// index maps directly.
			RoguelikeToolbox.I.gameState.runState.inventory.sideWeapons[index] = weaponPart;
		}
	}
}
