/*
 * Lets the player add one Nettle card to the avatar's deck out of two random cards of a given
 * rarity. Init builds the choices, and Enter awaits the view's pick. It then adds the picked card
 * to the deck, disposes the other card and calls doneCallback.
 */
using System;
using System.Linq;
using BeastBreaker.Roguelike.Prototype.Data;
using UnityEngine;
using Galnefen;
using Data.Nettle;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	public class NewNettleCardState : MonoBehaviourFsmState<PrototypeController> {
		[SerializeField] private NettleDeckMenuView view;

		private Action doneCallback;
		private VoList<NettleCard> choices;
		
		private RunState runState => RoguelikeToolbox.I.runState;
		
		public void Init(NettleCardRarity rarity, Action doneCallback) {
			this.doneCallback = doneCallback;
			
			// Take(2) yields fewer than two cards when the pool has fewer of this rarity.
			var cards = RoguelikeToolbox.I.cardPool.allItems
				.ShuffleList()
				.Where(w => w.rarity == rarity)
				.Take(2)
				.Select(x => new NettleCard(x));
			
			choices = new VoList<NettleCard>(cards);
		}


		public override async void Enter() {
			context.SetHudInteractable(false);
			// The lines after this await run only once the player has picked.
			var result = await view.PickCard(choices);
			
			runState.avatar.nettleDeck.Add(result.pickedCard);
			// The picked card is removed from choices so the disposal loop spares it.
			choices.Remove(result.pickedCard);
			
			foreach(var card in choices) {
				card.Dispose();
			}
			
			// doneCallback is called without a null check, so Init must get a non-null one.
			doneCallback.Invoke();
		}
		
		public override void Exit() {
			context.SetHudInteractable(false);
			view.CloseInstantly();
		}
	}
}
