/*
 * Offers relics of one rarity and lets the player take one or skip. Init builds
 * config.numRelicOptions new Relic instances from the shuffled pool, or fewer when the pool runs
 * short. Enter wires the view's choose, skip and inventory events and opens it, and Exit unwires
 * and closes it. Picking stores and equips the relic and removes its definition from relicPool.
 * Both picking and skipping dispose every unpicked relic before calling doneCallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Data;
using DG.Tweening;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	public class NewRelicState : MonoBehaviourFsmState<PrototypeController> {
		[SerializeField] private RelicActivityView view;

		private Action doneCallback;
		private RelicRarity rarity;
		private List<Relic> relics;

		private InventoryMenuController inventory => context.inventory;
		private GameState gameState => RoguelikeToolbox.I.gameState;

		/// <summary>
		/// doneCallback may be null, so every call to it uses ?.Invoke.
		/// </summary>
		public void Init(RelicRarity rarity, Action doneCallback = null) {
			this.doneCallback = doneCallback;
			this.rarity = rarity;

			relics = RoguelikeToolbox.I.relicPool.allItems
				.ShuffleList()
				.Where(x => x.rarity == rarity)
				.Take(RoguelikeToolbox.I.config.numRelicOptions)
				.Select(x => new Relic(x))
				.ToList();
		}

		public override async void Enter() {
			context.SetHudInteractable(true);
			view.onChooseRelic += OnChooseRelic;
			view.onViewInventory += OnViewInventory;
			view.onSkip += OnSkip;

			view.SetRarity(rarity);
			view.ShowRelics(relics);
			view.OpenInstantly();
		}

		public override void Exit() {
			context.SetHudInteractable(false);
			view.onChooseRelic -= OnChooseRelic;
			view.onViewInventory -= OnViewInventory;
			view.onSkip -= OnSkip;

			view.CloseInstantly();
		}

		private void OnChooseRelic(Relic relic) {
			gameState.runState.inventory.relics.Add(relic);
			// Removes the chosen relic's definition from relicPool, after which later Init calls
			// can no longer draw it.
			RoguelikeToolbox.I.relicPool.Remove(relic.definition);
			relic.Equip();
			
			foreach(var rel in relics) {
				if(rel != relic) {
					rel.Dispose();
				}
			}
			
			doneCallback?.Invoke();
		}

		/// <summary>
		/// Skipping keeps nothing, so every offered relic is disposed.
		/// </summary>
		private void OnSkip() {
			foreach(var rel in relics) {
				rel.Dispose();
			}
			
			doneCallback?.Invoke();
		}

		private void OnViewInventory() {
			context.OpenInventory();
		}
	}
}
