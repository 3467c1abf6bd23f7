/*
 * Runs the consumables menu as a pushed state: it awaits the menu's Resolve, reports success to
 * the callback and then pops itself.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Data;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	public class OpenConsumablesState : MonoBehaviourFsmState<PrototypeController> {
		private ConsumablesMenuController.Behavior behavior;
		private List<Consumable> consumables;
		private Action<bool> callback;

		public void Init(ConsumablesMenuController.Behavior behavior, List<Consumable> consumables = null, Action<bool> callback = null) {
			this.behavior = behavior;
			this.consumables = consumables;
			this.callback = callback;
		}

		/// <summary>
		/// Shortcut for adding one consumable: it wraps the item in a one-item list with the
		/// AddConsumables behavior.
		/// </summary>
		public void Init(Consumable consumable, Action<bool> callback) {
			this.behavior = ConsumablesMenuController.Behavior.AddConsumables;
			consumables = new List<Consumable> { consumable };
			this.callback = callback;
		}

		public override async void Enter() {
			bool success = await context.consumablesMenu.Resolve(behavior, consumables);
			
			// The callback runs before PopState, so the callback runs while this state is still
			// the current one.
			callback?.Invoke(success);
			
			context.PopState();
		}
	}
}
