/*
 * Shows an ability's toggle button and its hover tooltip, and reports toggles through onToggled.
 * The button's toggle, select and deselect events are wired in OnEnable and unwired in OnDisable;
 * pointer enter and exit use the same show and hide path as select and deselect. A toggle is
 * passed on only while the button is usable, and an attempt to switch an unusable button on is
 * pushed back to off. The tooltip popup is created on first use under hoverAttachPoint and then
 * only summoned or dismissed. Update hides an open popup as soon as tooltips are turned off
 * globally.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Galnefen;

using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities
{
    public abstract class AbilityToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Must be assigned before OnEnable, which subscribes to its events without a null check.
        /// </summary>
        public ToggleButton button;
        
        [Header("Tooltip")]
        public PlayerAbilityDetailView popupPrefab;
        public Transform hoverAttachPoint;
        
        /// <summary>
        /// Created on the first SpawnPopup and kept afterwards; non-null means it exists, not that
        /// it is showing.
        /// </summary>
        private PlayerAbilityDetailView popup;
        
        /// <summary>
        /// Raised with the ability and the new on state, only for toggles made while the button is
        /// usable.
        /// </summary>
        public event Action<Ability, bool> onToggled;
    
        public event Action onShowTooltip;
        public event Action onHideTooltip;

        public abstract Ability ability { get; }
        
        /// <summary>
        /// Subclasses that override this or OnDisable must call the base, or the button events stay
        /// wired after disable or are never wired.
        /// </summary>
        protected virtual void OnEnable()
        {
            button.onToggle += OnToggleButton;
            button.onSelect += OnButtonSelected;
            button.onDeselect += OnButtonDeselected;
        }
        
        protected virtual void OnDisable()
        {
            button.onToggle -= OnToggleButton;
            button.onSelect -= OnButtonSelected;
            button.onDeselect -= OnButtonDeselected;
        }
        
        protected virtual void Update()
        {
            // With no ability there is no popup to manage, since SpawnPopup also refuses to create
            // one.
            if (ability == null)
            {
                return;
            }
            
            // Covers tooltips being switched off while a popup is already open.
            if (TooltipData.disableTooltips && popup != null)
            {
                DestroyPopup();
            }
        }

        private void OnToggleButton(bool isOn)
        {
            if (button.isUsable)
            {
                // The tooltip is hidden before listeners react to the toggle.
                DestroyPopup();
                onToggled?.Invoke(ability, isOn);
            }
            else if (isOn)
            {
                // Reverts an attempt to switch on an unusable button; switching it off is allowed
                // and simply not reported.
                button.isOn = false;
            }
        }
        
        private void OnButtonSelected()
        {
            SpawnPopup();
        }

        private void OnButtonDeselected()
        {
            DestroyPopup();
        }
        
        public void OnPointerEnter(PointerEventData pointerData)
        {
            SpawnPopup();
        }

        public void OnPointerExit(PointerEventData pointerData)
        {
            DestroyPopup();
        }

        /// <summary>
        /// The popup is created once and reused; each call fills it from the current ability and
        /// summons it again.
        /// </summary>
        protected void SpawnPopup()
        {
            if (TooltipData.disableTooltips)
            {
                return;
            }
            
            if (ability == null)
            {
                return;
            }
            
            if (popup == null)
            {
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // the attach point.
                popup = Instantiate(popupPrefab, hoverAttachPoint, false);
                popup.hoverPopup.AttachTo(hoverAttachPoint);
            }
            popup.SetData(ability);
            
            popup.hoverPopup.Summon();

            onShowTooltip?.Invoke();
        }

        /// <summary>
        /// Only dismisses the popup and keeps it for reuse; onHideTooltip fires on every call once
        /// a popup exists, even if it is already hidden.
        /// </summary>
        protected void DestroyPopup()
        {
            if (popup == null)
            {
                return;
            }

            popup.hoverPopup.Dismiss();

            onHideTooltip?.Invoke();
        }
    }
}
