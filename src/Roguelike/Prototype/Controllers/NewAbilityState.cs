/*
 * Offers two weapon parts of one rarity and equips the one the player picks. Init draws the
 * candidates, and Enter wires the view events and opens the view, which Exit unwires and closes. A
 * pick goes straight into a free weapon slot. When no slot is free, the pick goes through a pushed
 * OpenInventoryState instead, and the flow only finishes when that state reports success.
 */
using System;
using System.Linq;
using BeastBreaker.Data;
using DG.Tweening;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	public class NewAbilityState : MonoBehaviourFsmState<PrototypeController> {
		[SerializeField] private NewAbilityActivityView view;

		private Action doneCallback;
		private WeaponPart choice1;
		private WeaponPart choice2;
		private string npcName;

		private InventoryMenuController inventory => context.inventory;
		private GameState gameState => RoguelikeToolbox.I.gameState;

		public void Init(WeaponRarity rarity, string npcName, Action doneCallback) {
			this.npcName = npcName;
			this.doneCallback = doneCallback;

			// Shuffling first, then a stable sort that puts unowned weapons first, gives a random
			// pick that prefers new weapons. Indexing [0] and [1] needs at least two weapons of
			// this rarity.
			var choices = RoguelikeToolbox.I.weaponPool.allItems.ShuffleList()
				.Where(w => w.rarity == rarity)
				.OrderByDescending(w => !gameState.runState.DoesOwnWeapon(w))
				.Take(2)
				.ToList();
			
			choice1 = new SwordPart(choices[0]);
			choice2 = new SwordPart(choices[1]);
		}

		public override async void Enter() {
			context.SetHudInteractable(true);
			// Every handler added here is removed in Exit, so re-entering the state never doubles
			// the subscriptions.
			view.onChooseAbility += OnChooseAbility;
			view.onViewInventory += OnViewInventory;
			
			view.ShowChoices(choice1, choice2);

			view.OpenInstantly();
		}

		public override void Exit() {
			context.SetHudInteractable(false);
			view.onChooseAbility -= OnChooseAbility;
			view.onViewInventory -= OnViewInventory;

			view.CloseInstantly();
		}

		private async void OnChooseAbility(WeaponPart weaponPart) {
			// A freeWeaponSlot of -1 means every equipped slot is taken.
			var freeSlot = gameState.runState.inventory.freeWeaponSlot;

			if (freeSlot != -1) {
				gameState.runState.inventory.equippedWeapons[freeSlot] = weaponPart;
				// Assigning by index is followed by NotifyChange so observers of equippedWeapons
				// hear about the change.
				gameState.runState.inventory.equippedWeapons.NotifyChange();

				doneCallback?.Invoke();
			} else {
				context.PushState<OpenInventoryState>().Init(weaponPart, success => {
					// On failure nothing happens, so the choice view stays up and the player can
					// pick again.
					if (success) {
						if (weaponPart != choice1) {
							choice1.Dispose();
						}

						if (weaponPart != choice2) {
							choice2.Dispose();
						}
						
						doneCallback?.Invoke();
					}
				});
			}
		}

		private async void OnViewInventory() {
			context.OpenInventory();
		}
	}
}
