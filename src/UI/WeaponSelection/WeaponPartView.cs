/*
 * A draggable card that shows one WeaponPart's durability and moves between WeaponPartDragTarget
 * slots. While enabled it listens to the part's onStateChange to refresh its text, and
 * SetWeaponPart moves that subscription to the new part. A drag begins on pointer down or
 * begin-drag and ends on pointer up or end-drag, and isDragging keeps each pair from acting twice.
 * During a drag the card follows the pointer and highlights the nearest overlapping active target
 * that canMoveWeapon allows. On drop it either snaps back or is handed to that target, and
 * onMoveWeapons reports the move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Attributes;
using UnityEngine.EventSystems;
using TMPro;
using BeastBreaker.Roguelike.Prototype;

namespace BeastBreaker.UI.WeaponSelection
{
    public class WeaponPartView : MonoBehaviour,
        IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Lifts the card this many units above the pointer, in the holding target's local space,
        /// while dragging.
        /// </summary>
        private const float dragOffsetY = 50f;
        
        private static readonly Dictionary<char, string> comboColors = new Dictionary<char, string>
        {
            {'A', "red"},
            {'B', "blue"},
            {'C', "green"},
            {'D', "purple"},
            {'E', "orange"},
        };
        
        public delegate void DragCallback(WeaponPartView partView);
        
        public WeaponPart weaponPart { get; private set; }
        /// <summary>
        /// Called for every active target on each drag update with the part, its current target and
        /// the candidate. It must be set before any drag, since it is called without a null check.
        /// </summary>
        public Func<WeaponPart, WeaponPartDragTarget, WeaponPartDragTarget, bool> canMoveWeapon;
        /// <summary>
        /// Receives the part that was in the destination (null if it was empty), the moved part,
        /// the source target and the destination.
        /// </summary>
        public Action<WeaponPart, WeaponPart, WeaponPartDragTarget, WeaponPartDragTarget> onMoveWeapons;

        [Cached] public RectTransform rectTransform;
        
        [SerializeField] private WeaponView weaponView;
        [SerializeField] private TMP_Text durabilityText;
        [SerializeField] private Image brokenIcon;
        
        [Header("Dragging")]
        public bool canDrag;
        [SerializeField, SortingLayer] private string dragLayer;

        private Vector2 dragOffset = Vector2.zero;
        private Camera dragCamera;
        private Canvas dragCanvas;
        /// <summary>
        /// The candidate highlighted during a drag, as opposed to currentDragTarget, which is the
        /// slot actually holding the card.
        /// </summary>
        private WeaponPartDragTarget dragTarget;
        public bool isDragging { get; private set; }

        public WeaponPartDragTarget currentDragTarget { get; set; }

        public DragCallback onDragStart;
        public DragCallback onDragEnd;

        private void OnEnable()
        {
            BindEvents();
        }

        private void OnDisable()
        {
            UnbindEvents();
        }

        /// <summary>
        /// Releasing here keeps the holding target from pointing at a destroyed view.
        /// </summary>
        private void OnDestroy()
        {
            UnbindEvents();
            ReleaseTarget();
        }
        
        public void SetWeaponPart(WeaponPart weaponPart)
        {
            // Unbinding before the part is replaced stops the old part from refreshing this view;
            // releasing clears the old slot link.
            UnbindEvents();
            ReleaseTarget();
            this.weaponPart = weaponPart;
            BindEvents();
            RefreshUI();
            name = weaponPart.displayName;
            weaponView.Show(weaponPart);
        }

        private void BindEvents()
        {
            if (weaponPart != null)
            {
                weaponPart.onStateChange += RefreshUI;
            }
        }

        private void UnbindEvents()
        {
            if (weaponPart != null)
            {
                weaponPart.onStateChange -= RefreshUI;
            }
        }

        public void ReleaseTarget()
        {
            if (currentDragTarget != null)
            {
                currentDragTarget.ReleaseWeapon();
            }
        }

        private void RefreshUI()
        {
            if (weaponPart.isBroken)
            {
                durabilityText.gameObject.SetActive(false);
                brokenIcon.gameObject.SetActive(true);
            }
            else
            {
                durabilityText.gameObject.SetActive(true);
                brokenIcon.gameObject.SetActive(false);
                if (weaponPart.isIndestructible)
                {
                    durabilityText.text = "Infinite";
                }
                else
                {
                    // A part with 3 of 5 durability shows "3 / 5".
                    durabilityText.text = $"{weaponPart.durability.amount} / {weaponPart.durability.max}";
                }
            }
            
        }

        private void StartDrag(Vector2 pointerPosition)
        {
            // Pointer positions are measured in the holding target's rect, so a view must be held
            // before it is dragged.
            if (currentDragTarget == null)
            {
                Debug.LogError("Trying to drag card, but it's not held by a Drag Target!", this);
            }
        
            var canvas = GetComponentInParent<Canvas>();
            dragCamera = canvas.worldCamera;
            // Example: a card at (0, 0) with the pointer at (10, -20) gives an offset of (-10,
            // 70). The first UpdateDrag then places the card at (0, 50), and it keeps that grab
            // offset as the pointer moves.
            dragOffset = (Vector2)rectTransform.localPosition - GetRelativePointerPos(pointerPosition) + Vector2.up * dragOffsetY;
            // A per-drag Canvas with overrideSorting draws the card on dragLayer above its
            // siblings; Drop destroys it.
            dragCanvas = gameObject.AddComponent<Canvas>();
            dragCanvas.overrideSorting = true;
            dragCanvas.sortingLayerName = dragLayer;
            dragCanvas.additionalShaderChannels = canvas.additionalShaderChannels;

            isDragging = true;
            // Places the card and picks a candidate at once, instead of waiting for the next drag
            // event.
            UpdateDrag(pointerPosition);
            
            onDragStart?.Invoke(this);
        }

        private void UpdateDrag(Vector2 pointerPosition)
        {
            var relativePos = GetRelativePointerPos(pointerPosition);
            // The parent is the holding target, so this puts the pointer in world space for
            // comparing with target positions.
            var pointerWorldPosition = transform.parent.TransformPoint(relativePos);
            transform.localPosition = relativePos + dragOffset;

            var targets = WeaponPartDragTarget.activeTargets;
            if (targets != null)
            {
                // Gather potential targets
                WeaponPartDragTarget newTarget = null;
                var least = float.MaxValue;
                foreach (var target in targets)
                {
                    if (!canMoveWeapon(weaponPart, currentDragTarget, target)) continue;
                    
                    if (!VoHelpUI.DoRectTransformsOverlap(rectTransform, target.rectTransform))
                    {
                        continue;
                    }
                    // Squared distance is enough for ordering; on ties the earlier target in the
                    // list stays chosen.
                    var sqrDist = (target.rectTransform.position - pointerWorldPosition).sqrMagnitude;
                    if (sqrDist < least)
                    {
                        newTarget = target;
                        least = sqrDist;
                    }
                }

                // The highlight changes only when the nearest candidate changes.
                if (newTarget != dragTarget)
                {
                    ClearTarget();
                    if (newTarget != null)
                    {
                        SetTarget(newTarget);
                    }
                }
            }
        }

        private void Drop()
        {
            isDragging = false;
            Destroy(dragCanvas);
            
            // Dropping on the current slot or on nothing snaps the card back.
            if (dragTarget == currentDragTarget || dragTarget == null)
            {
                ReturnToTarget();
            }
            else
            {
                // Move current card to target
                var oldTarget = currentDragTarget;
                var newTarget = dragTarget;

                // Read before HoldWeapon, which replaces the destination's occupant with this
                // card.
                var targetsPart = dragTarget.weaponPart;

                dragTarget.HoldWeapon(this);
                onMoveWeapons?.Invoke(targetsPart, weaponPart, oldTarget, newTarget);
            }
            ClearTarget();
            
            onDragEnd?.Invoke(this);
        }


        private void SetTarget(WeaponPartDragTarget target)
        {
            if (target == null)
            {
                return;
            }
        
            dragTarget = target;
            dragTarget.Highlight();
        }

        private void ClearTarget()
        {
            if (dragTarget == null)
            {
                return;
            }
            dragTarget.Unhighlight();
            dragTarget = null;
        }

        private void ReturnToTarget()
        {
            if (currentDragTarget == null)
            {
                Debug.LogError("Trying to return weapon sto target, but it's not held by a Drag Target!", this);
            }

            // The card is parented to its holding target, so local zero is that slot's centre.
            transform.localPosition = Vector3.zero;
        }

        private Vector2 GetRelativePointerPos(Vector3 pointerPosition)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(currentDragTarget.rectTransform, pointerPosition, dragCamera, out var maskSpacePointerPos);
            return maskSpacePointerPos;
        }

        /// <summary>
        /// Starting on press lets a click without movement lift the card; OnBeginDrag then does
        /// nothing because isDragging is already set.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!canDrag || isDragging) return;

            StartDrag(eventData.position);
        }

        //BEGIN DRAG
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!canDrag || isDragging) return;
        
            StartDrag(eventData.position);
        }

        //DRAGGING
        public void OnDrag(PointerEventData eventData)
        {
            if (!canDrag) return;

            UpdateDrag(eventData.position);
        }

        //END DRAG
        public void OnEndDrag(PointerEventData eventData) 
        {
            // Whichever of end-drag and pointer-up arrives first drops the card; the other finds
            // isDragging false and returns.
            if (!canDrag || !isDragging) return;
            Drop();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!canDrag || !isDragging) return;
            Drop();
        }
    }
}
