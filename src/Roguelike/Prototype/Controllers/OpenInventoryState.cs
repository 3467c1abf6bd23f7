/*
 * Runs the inventory menu as a pushed state: it awaits Resolve with a behavior and parts, reports
 * success, then pops itself.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Data;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	public class OpenInventoryState : MonoBehaviourFsmState<PrototypeController> {
		private InventoryBehavior behavior;
		private List<WeaponPart> parts;
		private Action<bool> callback;

		public void Init(InventoryBehavior behavior, List<WeaponPart> parts = null, Action<bool> callback = null) {
			this.behavior = behavior;
			this.parts = parts;
			this.callback = callback;
		}

		/// <summary>
		/// Used when adding a single part: it wraps that part in a list with AddParts.
		/// </summary>
		public void Init(WeaponPart part, Action<bool> callback) {
			this.behavior = InventoryBehavior.AddParts;
			this.parts = new List<WeaponPart> { part };
			this.callback = callback;
		}

		public override async void Enter() {
			bool success = await context.inventory.Resolve(behavior, parts);
			
			// The callback fires before PopState, so anything it pushes sits above this state.
			callback?.Invoke(success);
			
			context.PopState();
		}
	}
}
