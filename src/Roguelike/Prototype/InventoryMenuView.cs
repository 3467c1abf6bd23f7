/*
 * Builds and drives the drag-and-drop inventory screen. ShowInventory despawns the previous
 * session, then spawns a fixed hilt in the strike slot, one loadout target per non-hilt equipped
 * entry, one sideboard spot per side entry, and, for added parts, a new-part spot and a trash
 * target each. Every drag spawned through SpawnWeaponDrag is wired to this view's move rules. When
 * a move lands, TriggerMoveEvents reports the part and its target's index in its pool, and
 * Reevaluate gates continue on a valid loadout with all new parts placed.
 */
using BeastBreaker.Player.Abilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.Roguelike.Prototype {

	public class InventoryMenuView : OpenCloseView {

		public GameState gameState { get; private set; }
		public InventoryBehavior behavior {  get; private set; }
		public Action onContinue;
		public Action onCancel;
		public Action<WeaponPart, int> onEquipWeapon;
		public Action<WeaponPart, int> onSideboardWeapon;

		[Cached]
		public Canvas canvas;
		public ToggleButton continueButton;
		public ToggleButton cancelButton;
		public PrefabPool loadoutPool;
		public PrefabPool newPartPool;
		public PrefabPool sidePool;
		public PrefabPool trashPool;

		public PrefabPool weaponPool;
		public DraggableTarget strikeSlot;

		private bool hasNewParts;

		protected override void OnEnable() {
			base.OnEnable();

			continueButton.onConfirm += OnContinue;
			cancelButton.onConfirm += OnCancel;

			canvas.worldCamera = RoguelikeToolbox.I.run.camera;
		}

		protected override void OnDisable() {
			base.OnDisable();

			continueButton.onConfirm -= OnContinue;
			cancelButton.onConfirm -= OnCancel;
		}

		public void ShowInventory(GameState gameState, InventoryBehavior behavior, List<WeaponPart> newParts = null) {
			this.gameState = gameState;
			this.behavior = behavior;

			// Cancel appears only when adding parts or viewing, and continue is hidden only when
			// viewing, so a view-only session can end only through cancel.
			cancelButton.gameObject.SetActive(behavior == InventoryBehavior.AddParts || behavior == InventoryBehavior.ViewOnly);
			continueButton.gameObject.SetActive(behavior != InventoryBehavior.ViewOnly);

			hasNewParts = newParts != null;

			// Drags are unhooked and released from their targets before those targets are
			// despawned below.
			ClearWeaponDrags();

			loadoutPool.DespawnAll();
			sidePool.DespawnAll();
			trashPool.DespawnAll();
			newPartPool.DespawnAll();

			// Hilt
			var hiltDraggable = SpawnWeaponDrag(gameState.runState.inventory.equippedWeapons[0], strikeSlot);
			hiltDraggable.canDrag = false;

			// Slots
			foreach (var weaponPart in gameState.runState.inventory.equippedWeapons) {
				if (weaponPart != null && weaponPart.slotName == "Hilt") {
					// don't show hilt under slots
					continue;
				}
				// A null entry still gets an empty slot, so slot order stays aligned with list
				// order for the index the controller writes back.
				var slot = loadoutPool.Spawn<DraggableTarget>();
				if (weaponPart != null) {
					slot.Init(weaponPart.slotName);
					SpawnWeaponDrag(weaponPart, slot);
				}
				else {
					slot.Init(null);
				}
			}

			// Sidebaord
			foreach (var weaponPart in gameState.runState.inventory.sideWeapons) {
				var spot = sidePool.Spawn<DraggableTarget>();
				if (weaponPart != null) {
					SpawnWeaponDrag(weaponPart, spot);
				}
			}

			// New Parts
			hasNewParts = newParts != null;
			if (hasNewParts) {
				foreach (var weaponPart in newParts) {
					var spot = newPartPool.Spawn<DraggableTarget>();
					var drag = SpawnWeaponDrag(weaponPart, spot);

					// Each new part also adds one target to the trash pool.
					var trash = trashPool.Spawn<DraggableTarget>();
				}
			}

			Reevaluate();
		}

		public void Reevaluate() {
			continueButton.interactable = gameState.runState.hasValidLoadout;

			// This runs after the loadout check, so it can only switch continue off. For example,
			// a valid loadout with one new part still in its spot leaves continue disabled.
			if (hasNewParts) {
				// Check if any New Part slots are filled (i.e. - not all new parts have been placed).
				if (newPartTargets.Any((t) => { return t.currentDraggable != null && t.currentDraggable.GetComponent<WeaponPartView>().weaponPart != null; })) {
					continueButton.interactable = false;
				}
			}
		}

		private Draggable SpawnWeaponDrag(WeaponPart weaponPart, DraggableTarget target) {
			var draggable = weaponPool.Spawn<Draggable>();
			draggable.GetComponent<WeaponPartView>().SetWeaponPart(weaponPart);

			// Callbacks are assigned rather than added, so a pooled drag carries only this view's
			// handlers.
			draggable.canMoveDraggable = CanMoveDraggable;
			draggable.onMoveDraggable = OnMoveDraggable;
			draggable.onDragStart = OnDragStart;
			draggable.onDragEnd = OnDragEnd;
			draggable.canDrag = (behavior != InventoryBehavior.ViewOnly);

			target.HoldDraggable( draggable, true );

			return draggable;
		}

		private void ClearWeaponDrags() {
			foreach (var draggable in weaponDrags) {
				draggable.canMoveDraggable = null;
				draggable.onMoveDraggable = null;
				draggable.onDragStart = null;
				draggable.onDragEnd = null;
				draggable.ReleaseTarget();
			}
			weaponPool.DespawnAll();
		}

		/// <summary>
		/// A move onto the same target is always allowed. A new-ability target never accepts a
		/// drop, and a part leaving a new-ability target may land only on an empty target, so it
		/// never swaps into an occupied one.
		/// </summary>
		bool CanMoveDraggable(Draggable weaponDrag, DraggableTarget oldTarget, DraggableTarget newTarget) {
			var view = weaponDrag.GetComponent<WeaponPartView>();
			var part = view.weaponPart;
			if (newTarget == oldTarget) {
				return true;
			}
			// New Abilites can't be moved to another target
			if (newTarget.targetType == DragTargetType.NewAbility) {
				return false;
			}

			// New Abilities can only be moved to an empty target.
			if (newTarget.currentDraggable != null && oldTarget.targetType == DragTargetType.NewAbility) {
				return false;
			}

			return true;
		}


		/// <summary>
		/// A move arrives as a pair of drags and targets, and each side is reported separately.
		/// weaponDrag2 may be null when the destination was empty, and that reports a null part,
		/// which clears the vacated slot.
		/// </summary>
		void OnMoveDraggable(Draggable weaponDrag1, DraggableTarget target1, Draggable weaponDrag2, DraggableTarget target2) {
			if (target1 == target2) {
				return;
			}
			TriggerMoveEvents(weaponDrag1, target1);
			TriggerMoveEvents(weaponDrag2, target2);
			Reevaluate();
		}

		void TriggerMoveEvents(Draggable weaponDrag, DraggableTarget target) {
			WeaponPart weaponPart = weaponDrag ? weaponDrag.GetComponent<WeaponPartView>().weaponPart : null;
			// Only loadout and sideboard targets raise events; drops onto other target types leave
			// the inventory untouched.
			switch (target.targetType) {
				case DragTargetType.Loadout:
					onEquipWeapon?.Invoke(weaponPart, this.loadoutTargets.IndexOf(target));
					break;
				case DragTargetType.Sideboard:
					onSideboardWeapon?.Invoke(weaponPart, this.sideTargets.IndexOf(target));
					break;
			}
		}

		void OnDragStart(Draggable draggable) {
			
		}

		void OnDragEnd(Draggable partView) {
			
		}

		/// <summary>
		/// Each of these lists is fetched from its pool on every access, so it reflects whatever is
		/// currently spawned.
		/// </summary>
		private List<Draggable> weaponDrags {
			get { return weaponPool.GetAll<Draggable>(); }
		}

		private List<DraggableTarget> loadoutTargets { 
			get { return this.loadoutPool.GetAll<DraggableTarget>(); }
		}
		
		private List<DraggableTarget> newPartTargets {
			get { return this.newPartPool.GetAll<DraggableTarget>(); }
		}

		private List<DraggableTarget> sideTargets {
			get { return this.sidePool.GetAll<DraggableTarget>(); }
		}

		private List<DraggableTarget> trashTargets {
			get { return this.trashPool.GetAll<DraggableTarget>(); }
		}

		private void OnContinue() {
			// Presses while the view is not open are dropped, so a transition can't finish the
			// session early.
			if (isOpen) {
				onContinue?.Invoke();
			}
		}

		private void OnCancel() {
			if (isOpen) {
				onCancel?.Invoke();
			}
		}
	}
}
