/*
 * Runs the consumables menu as an awaitable dialog: Resolve keeps the inventory's consumable list
 * as it was, opens the view, waits until the view reports continue or cancel, closes it, and on
 * cancel puts the kept list back. Take and trash events from the view edit the run inventory
 * directly while the menu is open.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
	public class ConsumablesMenuController : MonoBehaviour
	{
		public enum Behavior
		{
			Default,
			ViewOnly,
			AddConsumables,
		}
		
		public ConsumablesMenuView view;

		bool didFinish;
		bool didCancel;
		
		VoList<Consumable> savedConsumables;

		void OnEnable()
		{
			view.onContinue += OnContinue;
			view.onCancel += OnCancel;
			view.onTakeConsumable += OnTakeConsumable;
			view.onTrashConsumable += OnTrashConsumable;
		}

		void OnDisable()
		{
			view.onContinue -= OnContinue;
			view.onCancel -= OnCancel;
			view.onTakeConsumable -= OnTakeConsumable;
			view.onTrashConsumable -= OnTrashConsumable;
		}

		public async Task Resolve()
		{
			await Resolve( Behavior.Default );
		}

		public async Task ResolveViewOnly()
		{
			await Resolve( Behavior.ViewOnly );
		}
		
		public async Task<bool> ResolveAddConsumables( params Consumable[] newConsumables )
		{
			return await Resolve( Behavior.AddConsumables, newConsumables.ToList() );
		}

		public async Task<bool> Resolve( Behavior behavior, List<Consumable> newConsumables = null )
		{
			// Reset on each call so a reused controller does not finish at once on the previous
			// run's flags.
			didFinish = false;
			didCancel = false;

			var toolbox = RoguelikeToolbox.I;
			var gameState = toolbox.gameState;
			savedConsumables = new VoList<Consumable>( gameState.runState.inventory.consumables );
			
			view.ShowConsumables( gameState, behavior, newConsumables );
			
			await view.Open();
			// Polls until OnContinue or OnCancel sets its flag; those handlers are subscribed only
			// while the component is enabled.
			await Await.Until( () => didFinish || didCancel );
			await view.Close();
			
			if ( didCancel )
			{
				gameState.runState.inventory.consumables = savedConsumables;
				gameState.runState.inventory.consumables.NotifyChange();
			}

			// True when the player continued, false when they cancelled.
			return !didCancel;
		}

		void OnContinue()
		{
			didFinish = true;
		}

		void OnCancel()
		{
			didCancel = true;
		}

		void OnTakeConsumable( Consumable consumable )
		{
			var gameState = RoguelikeToolbox.I.gameState;

			// Skips consumables already in the list, so taking the same one twice adds it only
			// once.
			if ( !gameState.runState.inventory.consumables.Contains( consumable ) )
			{
				gameState.runState.inventory.consumables.Add( consumable );
			}
		}

		void OnTrashConsumable( Consumable consumable )
		{
			var gameState = RoguelikeToolbox.I.gameState;
			gameState.runState.inventory.consumables.Remove( consumable );
		}
	}
}
