/*
 * A UI slot that holds at most one WeaponPartView and can be limited to parts of one slot name.
 * Each enabled target registers in a static list that dragged part views scan for drop candidates.
 * The list is created on the first enable and reset to null when the last target disables, so
 * readers must check it for null. HoldWeapon keeps the link two-way by recording the view on the
 * target and the target on the view. It can also swap the previous occupant into the incoming
 * view's old slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Galnefen.Attributes;
using TMPro;
using BeastBreaker.Roguelike.Prototype;

namespace BeastBreaker.UI.WeaponSelection
{
    public class WeaponPartDragTarget : MonoBehaviour
    {
        public static List<WeaponPartDragTarget> activeTargets;
        
        [Serializable]
        public class SlotNameSprite
        {
            public string slot;
            public Sprite sprite;
        }
        
        public string validSlot;
        public DragTargetType targetType;
        
        [Cached] public TMP_Text slotName;
        [Cached] public Image slotIcon;
        [Cached] public RectTransform rectTransform;
        
        public GameObject highlight;
        public GameObject indicator;
        public SlotNameSprite[] slotLookup;

        public WeaponPartView currentPartView { get; private set; }
        public WeaponPart weaponPart => currentPartView ? currentPartView.weaponPart : null;
        
        private void Awake()
        {
            // Hides the icon when no sprite is assigned, before Init has run.
            slotIcon.gameObject.SetActive(slotIcon.sprite != null);
        }

        private void OnEnable()
        {
            if (activeTargets == null)
            {
                activeTargets = new List<WeaponPartDragTarget>();
            }
            activeTargets.Add(this);
            
            name = $"DragTarget {targetType}";
        }

        private void OnDisable()
        {
            activeTargets.Remove(this);
            if (activeTargets.Count == 0)
            {
                activeTargets = null;
            }
        }

        public void Init(string slotName)
        {
            validSlot = slotName;
            this.slotName.text = validSlot;
            // A slot with no lookup entry gets a null sprite, which hides the icon.
            slotIcon.sprite = slotLookup.FirstOrDefault(x => x.slot == slotName)?.sprite;
            slotIcon.gameObject.SetActive(slotIcon.sprite != null);
        }

        /// <summary>
        /// Example: target A holds P and B holds Q. Dropping Q on A calls B.HoldWeapon(P, false),
        /// which releases P from A and parents it to B; then A takes Q.
        /// </summary>
        public void HoldWeapon(WeaponPartView partView, bool doSwap = true)
        {
            // With doSwap false, an occupant is replaced without being moved, so the recursive
            // call can take over the slot the incoming view came from.
            if (currentPartView && doSwap)
            {
                var altTarget = partView.currentDragTarget;
                if (altTarget == null)
                {
                    Debug.LogError("Trying to swap targets, but the new part does not have a target to swap to.", partView);
                    return;
                }

                altTarget.HoldWeapon(currentPartView, false);
            }
            else if (partView.currentDragTarget != null)
            {
                partView.currentDragTarget.ReleaseWeapon();
            }
            
            // Add to this target
            currentPartView = partView;
            currentPartView.rectTransform.SetParent(rectTransform);
            // Centres the card in this slot's rect after reparenting it.
            currentPartView.rectTransform.localPosition = Vector3.zero;
            partView.currentDragTarget = this;
        }

        public void ReleaseWeapon()
        {
            if (currentPartView == null)
            {
                return;
            }
            
            // Release card from target
            currentPartView.currentDragTarget = null;
            currentPartView = null;
        }

        public bool IsValidWeaponPart(WeaponPart weaponPart)
        {
            // An empty or null slot name accepts any part.
            if (string.IsNullOrEmpty(validSlot))
            {
                return true;
            }
            return validSlot == weaponPart.slotName;
        }

        public void Highlight()
        {
            highlight.SetActive(true);
        }

        public void Unhighlight()
        {
            highlight.SetActive(false);
        }

        public void SetIndicatorVisible(bool visible)
        {
            if (indicator != null)
            {
                indicator.SetActive(visible);
            }
        }
    }
}
