/*
 * Offers two enhancements and equips the chosen one on the first equipped weapon. Init draws the
 * candidates, and Enter subscribes the view events and opens it. Exit unsubscribes them and closes
 * the view. A choice disposes the unpicked option, stores the pick in the inventory and calls
 * doneCallback.
 */
using System;
using System.Linq;
using BeastBreaker.Data;
using DG.Tweening;
using UnityEngine;
using Galnefen;
using Data.Nettle;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	public class NewEnhancementState : MonoBehaviourFsmState<PrototypeController> {
		[SerializeField] private NewEnhancementActivityView view;

		private Action doneCallback;
		private Enhancement choice1;
		private Enhancement choice2;
		private string npcName;

		private InventoryMenuController inventory => context.inventory;
		private GameState gameState => RoguelikeToolbox.I.gameState;

		public void Init(string npcName, Action doneCallback) {
			this.npcName = npcName;
			this.doneCallback = doneCallback;

			// Candidates are shuffled, then enhancements whose definition the inventory does not
			// hold yet are sorted first. Two are taken, so the pool must hold at least two items.
			var choices = RoguelikeToolbox.I.enhancementPool.allItems.ShuffleList()
				.OrderByDescending(e => !gameState.runState.inventory.enhancements.Any(e2 => e2.definition == e))
				.Take(2)
				.ToList();

			choice1 = new Enhancement(choices[0]);
			choice2 = new Enhancement(choices[1]);
		}

		public override async void Enter() {
			context.SetHudInteractable(true);
			view.onChooseEnhancement += OnChooseEnhancement;
			view.onViewInventory += OnViewInventory;
			
			view.ShowChoices(choice1, choice2);

			view.OpenInstantly();
		}

		public override void Exit() {
			context.SetHudInteractable(false);
			view.onChooseEnhancement -= OnChooseEnhancement;
			view.onViewInventory -= OnViewInventory;

			view.CloseInstantly();
		}

		/// <summary>
		/// Each choice not picked is disposed, and the pick is kept as the owned instance.
		/// </summary>
		private async void OnChooseEnhancement(Enhancement enhancement) {
			if(enhancement != choice1) {
				choice1.Dispose();
			}
			
			if(enhancement != choice2) {
				choice2.Dispose();
			}
			
			RoguelikeToolbox.I.gameState.runState.inventory.enhancements.Add(enhancement);
			// Equips onto slot 0 of equippedWeapons, whatever the other slots hold.
			enhancement.Equip(gameState.runState.inventory.equippedWeapons[0]);
			
			doneCallback?.Invoke();
		}

		private async void OnViewInventory() {
			context.OpenInventory();
		}
	}
}
