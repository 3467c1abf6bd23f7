/*
 * Shows a Nettle deck as a pushed state, either just to look or to pick a card. Both paths end in
 * Finish, which calls the callback and pops the state.
 */
using System;
using UnityEngine;
using Data.Nettle;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	public class OpenNettleDeckState : MonoBehaviourFsmState<PrototypeController> {
		public enum Behavior { View, Pick }
		
		[SerializeField] private NettleDeckMenuView view;
		
		private Behavior behavior;
		private VoList<NettleCard> deck;
		private Action<NettleCard> callback;

		public void Init(Behavior behavior, VoList<NettleCard> deck, Action<NettleCard> callback = null) {
			this.behavior = behavior;
			this.deck = deck;
			this.callback = callback;
		}

		public override async void Enter() {
			NettleCard pickedCard = null;
			
			switch(behavior) {
				// The View path finishes only when the view raises onClosed, and then passes a
				// null card.
				case Behavior.View:
					view.ShowDeck(deck);
					view.OpenInstantly();
					
					view.onClosed += OnClosed;
					break;
				
				case Behavior.Pick:
					// The Pick path awaits the view's choice and finishes with that card.
					pickedCard = (await view.PickCard(deck)).pickedCard;
					
					Finish(pickedCard);
					break;
			}
		}
		
		private void Finish(NettleCard card) {
			callback?.Invoke(card);
			
			context.PopState();
		}
		
		private void OnClosed() {
			// Unsubscribing here keeps a later opening of the view from calling Finish twice.
			view.onClosed -= OnClosed;
			
			Finish(null);
		}
	}
}
