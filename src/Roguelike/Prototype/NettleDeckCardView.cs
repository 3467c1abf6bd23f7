/*
 * Shows one Nettle card as a clickable entry. SetCard stores the card and a callback, loads the
 * icon into the image, and sets the name label and tooltip. Confirming the button hands the stored
 * card to the callback; with a null callback a click does nothing, which is how a browse-only
 * listing behaves.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.UI;
using Data.Nettle;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Roguelike.Prototype {
	public class NettleDeckCardView : MonoBehaviour {
		
		public ToggleButton toggleButton => button;

		public delegate void ClickCallback(NettleCard card);
		
		[SerializeField, Cached] private Image icon;
		[SerializeField, Cached] private TextView nameLabel;
		[SerializeField, Cached] private ToggleButton button;
		[SerializeField, Cached] private ShowTooltipWhenSelected showTooltip;
		
		private NettleCard card;
		private ClickCallback callback;
		private TooltipDetail tooltip;
		
		private void Awake() {
			// Subscribed in Awake and removed in OnDestroy, so the hook survives enable and
			// disable cycles of a pooled view.
			button.onConfirm += OnClick;
		}

		private void OnDestroy() {
			button.onConfirm -= OnClick;
		}

		public void SetCard(NettleCard card, ClickCallback callback) {
			this.card = card;
			this.callback = callback;
			
			// The sprite is assigned from the load callback, not returned directly.
			BBAssetManager.I.Load(card.icon, (Sprite s) => {
				icon.sprite = s;
			}, assetGroup: BBAssetGroup.Battle);

			nameLabel.localizedString = card.displayName;
			tooltip = new TooltipDetail(card.displayName, card.effectDescription);
			showTooltip.tooltipOverride = tooltip;
		}

		private void OnClick() {
			callback?.Invoke(card);
		}
	}
}
