/*
 * Shows one shop item, either a relic or a consumable, with its cost and a purchase button. Each
 * setter stores one item and nulls the other, and RefreshUI then activates only the matching child
 * view and writes the cost. With neither item set, both views are hidden and the cost reads "$X".
 * The owner controls the button through EnablePurchaseButton and DisablePurchaseButton and hears
 * purchases through onPurchase, which passes no item, so it reads relic or consumable back from
 * the panel.
 */
using System;
using BeastBreaker.Data;
using BeastBreaker.Battle.Consumables;
using UnityEngine;
using TMPro;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype {
	public class PurchasePanelView : MonoBehaviour {
		public Action onPurchase;

		public Consumable consumable { get; private set; }
		public Relic relic { get; private set; }

		[SerializeField] private TMP_Text costText;
		[SerializeField] private RelicView relicView;
		[SerializeField] private ConsumableSlotView consumableView;
		[SerializeField] private ToggleButton purchaseButton;

		private MonoBehaviour[] views;

		private void Awake() {
			// Both child views are listed here so SetViewVisible can toggle them by comparing
			// against the chosen one.
			this.views = new MonoBehaviour[]{ relicView, consumableView };
		}

		private void OnEnable() {
			this.purchaseButton.onConfirm += OnPurchaseButtonClicked;
		}

		private void OnDisable() {
			this.purchaseButton.onConfirm -= OnPurchaseButtonClicked;
			this.consumableView.Clear();	// This will clean-up preview battle beast.
		}

		/// <summary>
		/// Setting one item type clears the other, so a pooled panel shows only the item it was
		/// last given.
		/// </summary>
		public void SetPurchasableItem(Consumable consumable) {
			this.consumable = consumable;
			this.relic = null;
			RefreshUI();
		}

		public void SetPurchasableItem(Relic relic) {
			this.relic = relic;
			this.consumable = null;
			RefreshUI();
		}

		public void EnablePurchaseButton() {
			this.purchaseButton.interactable = true;
		}

		public void DisablePurchaseButton() {
			this.purchaseButton.interactable = false;
		}

		void RefreshUI() {
			if (this.relic != null) {
				SetViewVisible(this.relicView);
				this.relicView.SetRelic(this.relic);
				// For example, a shopCost of 40 shows "$40".
				this.costText.text = "$" + this.relic.shopCost;
			}
			else if (this.consumable != null) {
				SetViewVisible(this.consumableView);
				this.consumableView.SetConsumable(this.consumable);
				this.costText.text = "$" + this.consumable.shopCost;
			}
			else {
				SetViewVisible(null);
				this.costText.text = "$X";
			}
		}

		void SetViewVisible(MonoBehaviour view) {
			foreach (var item in this.views) {
				// Passing null matches no view, so every view is hidden.
				item.gameObject.SetActive(item == view);
			}
		}

		void OnPurchaseButtonClicked() {
			this.onPurchase?.Invoke();
		}
	}
}
