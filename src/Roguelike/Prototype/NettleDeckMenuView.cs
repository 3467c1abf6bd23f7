/*
 * Lists a Nettle deck from a pool in two modes. ShowDeck shows the deck with a close button and
 * inert cards. PickCard hides close, opens the menu, polls until a card click records a choice,
 * closes, and returns that card. Cards are ordered with run enders first, then by display name.
 * Tooltips are forced on while the menu is open, and the earlier setting is restored when closing
 * finishes, just before onClosed fires.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Data;
using Data.Nettle;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.Roguelike.Prototype {
	public class NettleDeckMenuView : OpenCloseView {
		public event Action onClosed;

		[SerializeField] private ObjectPool cardPool;
		[SerializeField] private Galnefen.ToggleButton closeButton;

		private bool wereTooltipsDisabled;

		protected override void Awake() {
			base.Awake();

			closeButton.onConfirm += CloseInstantly;
		}

		private void OnDestroy() {
			closeButton.onConfirm -= CloseInstantly;
		}

		public override void OnOpenFinish() {
			base.OnOpenFinish();

			// Saving at open and restoring at close relies on each open being followed by a close.
			wereTooltipsDisabled = TooltipData.disableTooltips;
			TooltipData.disableTooltips = false;
		}

		public override void OnCloseFinish() {
			base.OnCloseFinish();

			TooltipData.disableTooltips = wereTooltipsDisabled;

			onClosed?.Invoke();
		}

		public async Task<Result> PickCard(VoList<NettleCard> deck) {
			NettleCard chosenCard = null;

			closeButton.gameObject.SetActive(false); // The player must choose a card
			
			SetDeck(deck, (NettleCard card) => {
				chosenCard = card;
			});
			
			await Open();

			// Discards any click made during the opening transition, so only a choice made after
			// Open completes is returned.
			chosenCard = null;
			
			await Await.Until(() => chosenCard != null);
			
			await Close();
			
			return new Result() {
				pickedCard = chosenCard
			};
		}

		public struct Result {
			public NettleCard pickedCard;
		}
		
		public void ShowDeck(VoList<NettleCard> deck) {
			closeButton.gameObject.SetActive(true);
			
			// A null callback makes every card inert.
			SetDeck(deck, null);
		}

		private void SetDeck(VoList<NettleCard> deck, NettleDeckCardView.ClickCallback callback) {
			cardPool.DespawnAll();

			var cardList = deck
				.OrderByDescending((NettleCard x) => x.isRunEnder) // Run enders are always listed first.
				.ThenBy((NettleCard x) => x.displayName);
			foreach (var card in cardList) {
				var cardView = cardPool.Spawn<NettleDeckCardView>();
				cardView.SetCard(card, callback);
			}
		}
	}
}
