/*
 * Marks a UI slot that a consumable view can be dropped into, and keeps a static registry of every
 * enabled slot. HoldConsumable reparents a view under the slot and keeps the two-way link between
 * the slot's currentConsumableView and the view's currentDragTarget, swapping with the current
 * occupant when needed; ReleaseConsumable breaks that link.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Galnefen.Attributes;

namespace BeastBreaker.Roguelike.Prototype
{
	public class ConsumableDragTarget : MonoBehaviour
	{
		public enum DragTargetType
		{
			None,
			Inventory,
			NewConsumable,
			Trash
		}

		/// <summary>
		/// Shared by all instances; created on the first enable and reset to null when the last
		/// target disables, so readers must check for null.
		/// </summary>
		public static List<ConsumableDragTarget> activeTargets;
		
		public DragTargetType targetType;

		[Cached] public TMP_Text slotLabel;
		[Cached] public RectTransform rectTransform;
		
		public GameObject highlight;
		
		public ConsumableView currentConsumableView { get; private set; }
		public Consumable consumable => currentConsumableView != null ? currentConsumableView.consumable : null;

		void OnEnable()
		{
			if ( activeTargets == null )
			{
				activeTargets = new List<ConsumableDragTarget>();
			}
			
			activeTargets.Add( this );

			name = $"DragTarget {targetType}";
		}

		void OnDisable()
		{
			activeTargets.Remove( this );

			if ( activeTargets.Count == 0 )
			{
				activeTargets = null;
			}
		}
		
		/// <summary>
		/// Moves the consumable view into the holder of the drag target.
		/// </summary>
		/// <param name="consumableView">The consumable view to move.</param>
		/// <param name="doSwap">If true, and another consumable is in the drag target, the previous consumable will switch position with the given consumable.</param>
		public void HoldConsumable( ConsumableView consumableView, bool doSwap = true )
		{
			// Swap example: view X sits in slot A and view Y in slot B; dropping X on B sends Y
			// into A through the nested call with doSwap false, whose else branch releases Y from
			// B, and then X takes B.
			if ( currentConsumableView != null && doSwap )
			{
				var prevDragTarget = consumableView.currentDragTarget;
				
				if ( prevDragTarget == null )
				{
					Debug.LogError( "Trying to swap targets, but the new consumable does not have a target to swap to.", consumableView );
					// When the incoming view has no slot to send the occupant to, both slots are
					// left as they were.
					return;
				}
				
				prevDragTarget.HoldConsumable( currentConsumableView, doSwap: false );
			}
			else if ( consumableView.currentDragTarget != null )
			{
				// With no swap, the incoming view is first unlinked from its old slot so that slot
				// no longer claims it.
				consumableView.currentDragTarget.ReleaseConsumable();
			}

			currentConsumableView = consumableView;
			currentConsumableView.rectTransform.SetParent( rectTransform );
			currentConsumableView.rectTransform.localPosition = Vector3.zero;
			consumableView.currentDragTarget = this;
		}

		public void ReleaseConsumable()
		{
			if ( currentConsumableView == null )
			{
				return;
			}
			
			currentConsumableView.currentDragTarget = null;
			currentConsumableView = null;
		}

		public bool IsValidConsumable( Consumable consumable )
		{
			return true;
		}
		
		public void Highlight()
		{
			highlight.SetActive( true );
		}
		
		public void Unhighlight()
		{
			highlight.SetActive( false );
		}
	}
}
