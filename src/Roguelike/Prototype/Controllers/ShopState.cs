/*
 * Runs the shop screen as a state of the prototype controller. Init must come first: it rolls the
 * offer from the shuffled consumable and relic pools and stores the NPC name and done callback.
 * Enter plays the pre-shop narrative, then wires view and coin events and shows the offer; Exit
 * unwires them. Purchases move items from the offer into the run inventory after a coin check.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Roguelike.Prototype.Data;
using System.Linq;
using BeastBreaker.Roguelike.Narrative;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype.Controllers{
	public class ShopState : MonoBehaviourFsmState<PrototypeController>{
		[UnityEngine.SerializeField] private ShopActivityView view;
		[UnityEngine.SerializeField] private int numConsumables = 2;
		[UnityEngine.SerializeField] private int numRelics = 2;
		[UnityEngine.SerializeField] private RelicRarity relicRarity;
		private Action doneCallback;
		private List<Consumable> consumables;
		private List<Relic> relics;
		private string npcName;
		private InventoryMenuController inventory => context.inventory;
		private RunState runState => RoguelikeToolbox.I.gameState.runState;

		public void Init(string npcName, Action doneCallback){
			this.npcName = npcName;
			this.doneCallback = doneCallback;
			consumables = RoguelikeToolbox.I.consumablePool.allItems.ShuffleList().Take(numConsumables).Select(x => new Consumable(x)).ToList();
			// The rarity filter runs after shuffling, so fewer than numRelics relics are offered
			// when the pool holds too few of that rarity.
			relics = RoguelikeToolbox.I.relicPool.allItems.ShuffleList().Where(x => x.rarity == relicRarity).Take(numRelics).Select(x => new Relic(x)).ToList();
		}
		public override async void Enter(){
			await RoguelikeToolbox.I.narrative.PlayShop(TriggerMoment.Before);
			RoguelikeToolbox.I.narrative.ClearPortraits();
			// Without an NPC name, the portraits are only cleared.
			if(!string.IsNullOrEmpty(npcName))
				RoguelikeToolbox.I.narrative.ShowNPC(npcName);
			context.SetHudInteractable(true);
			view.onPurchaseConsumable += OnPurchaseConsumable;
			view.onPurchaseRelic += OnPurchaseRelic;
			view.onContinue += OnContinue;
			// Coin changes refresh the view, which also shows whether a free consumable slot
			// exists.
			runState.avatar.coins.onChangeAmount += OnChangeMoneyAmount;
			view.gameObject.SetActive(true);
			view.SetConsumables(consumables);
			view.SetRelics(relics);
			view.SetResources((int)runState.avatar.coins, runState.inventory.freeConsumableSlot != -1);
			view.OpenInstantly();
		}
		public override void Exit(){
			context.SetHudInteractable(false);
			view.onPurchaseConsumable -= OnPurchaseConsumable;
			view.onPurchaseRelic -= OnPurchaseRelic;
			view.onContinue -= OnContinue;
			runState.avatar.coins.onChangeAmount -= OnChangeMoneyAmount;
			view.CloseInstantly();
		}
		public override void Cleanup(){
			// Only items still on offer are disposed, because bought ones were removed from these
			// lists.
			foreach(Consumable consumable in consumables){
				consumable.Dispose();
			}
			foreach (Relic relic in relics) {
				relic.Dispose();
			}
		}
		private void OnPurchaseRelic(Relic relic){
			if(runState.avatar.coins.CanAfford(relic.shopCost)){
				// The bought relic's definition is removed from the relic pool that Init draws
				// offers from.
				RoguelikeToolbox.I.relicPool.Remove(relic.definition);
				relics.Remove(relic);
				view.RemoveRelic(relic);
				runState.avatar.coins.Lose(relic.shopCost);
				runState.inventory.relics.Add(relic);
				relic.Equip();
			}
		}
		private void OnPurchaseConsumable(Consumable consumable){
			// freeConsumableSlot is -1 when every slot is full, and the purchase is then refused.
			int slot = runState.inventory.freeConsumableSlot;
			if(slot != -1 && runState.avatar.coins.CanAfford(consumable.shopCost)){
				runState.inventory.consumables[slot] = consumable;
				consumables.Remove(consumable);
				view.RemoveConsumable(consumable);
				runState.avatar.coins.Lose(consumable.shopCost);
			}
		}
		private void OnChangeMoneyAmount(Resources.ResourceChangeRecord record){
			view.SetResources((int)runState.avatar.coins, runState.inventory.freeConsumableSlot != -1);
		}
		private void OnContinue(){
			doneCallback?.Invoke();
		}
	}
}
