/*
 * Lets the player walk the avatar one grid cell at a time on the run map, using arrow-style
 * buttons or pointer clicks. Enter either hands control to the next tier when the current cell is
 * an exit, or unlocks the camera and HUD, which Exit locks again. Each Tick turns input into at
 * most one MoveAvatar call. After a successful move it visits the cell and plays the step sound.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	public class ChooseLocationState : MonoBehaviourFsmState<PrototypeController> {
		public override void Enter() {
			// Reaching an exit cell skips the rest of Enter, so camera controls and the HUD stay
			// locked while the tier advances.
			if (context.runState.curCell.isExit) {
				context.AdvanceTier();
				return;
			}

			// Brings 2D physics in line with moved transforms before any pointer or physics query
			// runs this frame.
			Physics2D.SyncTransforms();
			
			context.cameraControls.enabled = true;
			context.SetHudInteractable(true);
		}

		public override void Exit() {
			context.cameraControls.enabled = false;
			context.SetHudInteractable(false);
		}

		public override void Tick() {
			// No input is read while the pause menu is open, so the avatar cannot move under it.
			if (PauseMenuController.isActive) return;
			
			// Check for input
			var input = GalnefenToolbox.I.input;

			var direction = Vector2Int.zero;
			bool move = false;
			bool canMoveAvatar = false;

			// The buttons are checked in order left, right, up, down, so a frame acts on one
			// direction at most, and a button press blocks the pointer path below.
			if (input.IsLeftButtonDown("Default")) {
				move = true;
				canMoveAvatar = context.MoveAvatar(Vector2Int.left);
			} else if (input.IsRightButtonDown("Default")) {
				move = true;
				canMoveAvatar = context.MoveAvatar(Vector2Int.right);
			} else if (input.IsUpButtonDown("Default")) {
				move = true;
				canMoveAvatar = context.MoveAvatar(Vector2Int.up);
			} else if (input.IsDownButtonDown("Default")) {
				move = true;
				canMoveAvatar = context.MoveAvatar(Vector2Int.down);
			}

			// The pointer path only runs when no button moved the avatar and the pointer is not
			// dragging, so panning the camera shows no arrows.
			if (!move && input.hasActivePointer && !input.isDragging) {
				GalnefenInput.GenericPointer pointer = input.currentPointer.Value;
				var avatarLocation = (Vector2)context.avatarView.transform.position;
				var worldPointer = (Vector2)Camera.main.ScreenToWorldPoint(pointer.screenPosition);
				bool isClick = pointer.isClick;
				bool overlappingUI = GalnefenInput.IsOverlappingCanvas(pointer.screenPosition);
				
				// A squared distance of 0.1 or less counts as on the avatar; for example an offset
				// of (0.2, 0.2) gives 0.08, so the arrows are cleared.
				if ((avatarLocation - worldPointer).sqrMagnitude > .1f && !overlappingUI) {
					// The offset is snapped with SnapDirection(4) and its components are cast to
					// int to make a grid step.
					var diff = (worldPointer - avatarLocation).SnapDirection(4);
					var directionPointer = new Vector2Int((int)diff.x, (int)diff.y);
					
					context.avatarView.ShowArrow(directionPointer);
					
					// The arrow shows whenever the pointer is off the UI, but only a click also
					// sets the step direction.
					if (isClick && EventSystem.current.IsPointerOverGameObject()) {
						direction = directionPointer;
					}
				} else {
					direction = Vector2Int.zero;
					context.avatarView.ClearArrows();
				}
			} else {
				direction = Vector2Int.zero;
				context.avatarView.ClearArrows();
			}

			// The pointer step still needs a live pointer and a click this frame, on top of the
			// direction chosen above.
			if (direction != Vector2Int.zero && input.hasActivePointer && input.didClick) {
				canMoveAvatar = context.MoveAvatar(direction);
			}


			// Visits runState.curCell as it stands after MoveAvatar returned true.
			if (canMoveAvatar) {
				context.VisitLocation(context.runState.curCell);
				SoundController.I.PlayOneShot(context.stepSound);
			}
		}
	}
}
