/*
 * A slot that holds at most one Draggable, parents it to its own rect and keeps the two-way link
 * between them. Every enabled slot registers in the shared activeTargets list that Draggable scans
 * while dragging. Dropping onto an occupied slot swaps: the occupant moves to the slot the
 * incoming item came from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Galnefen.Attributes;

namespace BeastBreaker.Roguelike.Prototype
{
  public class DraggableTarget : MonoBehaviour
  {
    /// <summary>
    /// Created on the first enable and set back to null when the last target disables, so readers
    /// must handle null.
    /// </summary>
    public static List<DraggableTarget> activeTargets;

    public string validSlot;

    public DragTargetType  targetType;

    [Cached] public TMP_Text         slotName;
    [Cached] public Image            slotIcon;
    [Cached] public RectTransform    rectTransform;
    public GameObject highlight;
    public GameObject indicator;

    [Serializable]
    public class SlotNameSprite
    {
      public string slot;
      public Sprite sprite;
    }

    public SlotNameSprite[] slotLookup;

    public Draggable currentDraggable { get; private set; }

    void Awake()
    {
      slotIcon.gameObject.SetActive(slotIcon.sprite != null);
    }

    /* MONOBEHAVIOURS */
    void OnEnable()
    {
      if (activeTargets == null)
        activeTargets = new List<DraggableTarget>();
      activeTargets.Add(this);

      name = $"DragTarget {targetType}";
    }

    void OnDisable()
    {
      activeTargets.Remove(this);
      if (activeTargets.Count == 0)
        activeTargets = null;
    }

    public void Init(string slotName)
    {
      // The slot name drives validSlot, the label and the icon lookup.
      validSlot = slotName;
      this.slotName.text = validSlot;

      // When no slotLookup entry matches, the sprite is null, and the icon is hidden.
      slotIcon.sprite = slotLookup.FirstOrDefault(x => x.slot == slotName)?.sprite;
      slotIcon.gameObject.SetActive(slotIcon.sprite != null);
    }

    public void HoldDraggable(Draggable draggable, bool doSwap = true)
    {
      // Example: A holds slot1 and B holds slot2. Holding A in slot2 calls slot1.HoldDraggable(B,
      // false), so slot1 ends with B and slot2 with A. Passing false stops the inner call from
      // swapping again.
      if (currentDraggable != null & doSwap)
      {
        var oldDragTarget = draggable.currentDragTarget;
        if (oldDragTarget == null)
        {
          Debug.LogError("Trying to swap targets, but the new part does not have a target to swap to.", draggable);
          // Returns with nothing changed, leaving the occupant in place.
          return;
        }
        oldDragTarget.HoldDraggable(currentDraggable, false);
      }
      else
      {
        // Without a swap, the item leaves its previous slot before joining this one.
        if (draggable.currentDragTarget != null)
          draggable.currentDragTarget.ReleaseDraggable();
      }

      currentDraggable = draggable;
      currentDraggable.rectTransform.SetParent(rectTransform);
      currentDraggable.rectTransform.localPosition = Vector3.zero;

      draggable.currentDragTarget = this;
    }

    public void ReleaseDraggable()
    {
      if (currentDraggable == null)
        return;

      // Clears both sides of the link; an empty slot is left as it is.
      currentDraggable.currentDragTarget = null;
      currentDraggable = null;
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
        indicator.SetActive(visible);
    }
  }
}
