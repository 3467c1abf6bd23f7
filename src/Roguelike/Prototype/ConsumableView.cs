/*
 * Shows one consumable in a slot, with its name, remaining uses and an icon that loads
 * asynchronously, and lets the player drag it between drag targets. A drag starts on pointer-down
 * or begin-drag, whichever comes first. While it lasts, the view follows the pointer and picks the
 * closest overlapping target that the owner's canMoveConsumable callback allows. It ends on
 * pointer-up or end-drag. A drop on a different target hands the view to that target and reports
 * the move, with any consumable it displaced, through onMoveConsumables; otherwise the view snaps
 * back to its slot. The owner must set both callbacks and place the view in a target before a drag
 * begins.
 */
using System;
using BeastBreaker.AssetManagement;
using BeastBreaker.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.Roguelike.Prototype
{
  public class ConsumableView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
  {
    public Consumable consumable;

    [SerializeField] TMP_Text descriptionText;
    [SerializeField] ResourceView quantityView;
    [SerializeField] Image icon;

    /// <summary>
    /// Invoked by OnUse. The menu adds a handler for each view and nulls it before the view returns
    /// to its pool.
    /// </summary>
    public Action onUse;

    const float dragOffsetY = 50;
    Vector2 dragOffset = Vector2.zero;

    /// <summary>
    /// Called with (consumable, origin target, candidate target) for every active target on each
    /// drag update. It is invoked without a null check, so it must be set whenever canDrag is true.
    /// </summary>
    public Func<Consumable, ConsumableDragTarget, ConsumableDragTarget, bool> canMoveConsumable;
    /// <summary>
    /// Receives (displaced consumable or null, dragged consumable, origin target, drop target)
    /// after a drop onto a different target.
    /// </summary>
    public Action<Consumable, Consumable, ConsumableDragTarget, ConsumableDragTarget> onMoveConsumables;

    [Cached] public RectTransform rectTransform;
    [Header("Dragging")]
    public bool canDrag = false;
    [SerializeField, SortingLayer] string dragLayer;

    Camera dragCamera;
    Canvas dragCanvas;

    public bool isDragging { get; private set; }
    public ConsumableDragTarget currentDragTarget { get; set; }
    /// <summary>
    /// Target highlighted as the current drop candidate, or null when none qualifies.
    /// currentDragTarget is the slot that holds the view.
    /// </summary>
    ConsumableDragTarget dragTarget;

    public void SetConsumable(Consumable consumable)
    {
      this.consumable = consumable;
      quantityView.SetResource(consumable.uses);

      RefreshUI();
    }

    async void RefreshUI()
    {
      descriptionText.text = consumable.displayName;

      // The icon stays hidden until the load callback delivers the sprite, so a reused view never
      // shows the previous consumable's sprite in the meantime.
      icon.enabled = false;

      BBAssetManager.I.Load<Sprite>(consumable.icon, (Sprite x) =>
      {
        icon.sprite = x;
        icon.enabled = true;
      }, BBAssetGroup.Map);
    }

    // button
    void OnUse()
    {
      onUse?.Invoke();
    }

    //DRAGGING
    void StartDrag(Vector2 pointerPosition)
    {
      if (currentDragTarget == null)
      {
        Debug.LogError("Trying to drag card, but it's not held by a Drag Target!", this);
        return;
      }

      var parentCanvas = GetComponentInParent<Canvas>();
      dragCamera = parentCanvas.worldCamera;

      // Keeps the grab point. With the view at (0,0) and the pointer at (10,-5) in the target's
      // space, the offset is (-10,55), so the first UpdateDrag puts the view at (0,50), lifted
      // dragOffsetY above where it sat.
      dragOffset = (Vector2)rectTransform.localPosition - GetRelativePointerPos(pointerPosition) + Vector2.up * dragOffsetY;

      // A temporary Canvas with overrideSorting draws the view on dragLayer above its siblings;
      // Drop destroys it.
      dragCanvas = gameObject.AddComponent<Canvas>();
      dragCanvas.overrideSorting = true;
      dragCanvas.sortingLayerName = dragLayer;
      dragCanvas.additionalShaderChannels = parentCanvas.additionalShaderChannels;

      isDragging = true;

      UpdateDrag(pointerPosition);
    }

    void UpdateDrag(Vector2 pointerPosition)
    {
      var relativePointerPosition = GetRelativePointerPos(pointerPosition);
      var pointerWorldPosition = currentDragTarget.rectTransform.TransformPoint(relativePointerPosition);
      transform.localPosition = relativePointerPosition + dragOffset;

      var checkList = ConsumableDragTarget.activeTargets;
      if (checkList != null)
      {
        ConsumableDragTarget closestTarget = null;
        var closestDistance = float.MaxValue;
        foreach (var target in checkList)
        {
          if (!canMoveConsumable(consumable, currentDragTarget, target))
            continue;
          if (!VoHelpUI.DoRectTransformsOverlap(rectTransform, target.rectTransform))
            continue;

          // found one that works, now comparing to find the closest
          var distance = (target.rectTransform.position - pointerWorldPosition).sqrMagnitude;
          if (distance < closestDistance)
          {
            closestTarget = target;
            closestDistance = distance;
          }
        }

        // Highlights are swapped only when the winning target changes, so repeated updates over
        // the same target do not call Highlight again.
        if (closestTarget != dragTarget)
        {
          ClearTarget();

          if (closestTarget != null)
            SetTarget(closestTarget);
        }
      }
    }

    void Drop()
    {
      isDragging = false;
      Destroy(dragCanvas);

      if (dragTarget == currentDragTarget || dragTarget == null)
      {
        ReturnToTarget();
      }
      else
      {
        // Read before HoldConsumable reassigns the view, so the callback still receives the
        // arrangement from before the drop.
        var originTarget = currentDragTarget;
        var dropTarget = dragTarget;
        var displacedConsumable = dragTarget.consumable;

        dragTarget.HoldConsumable(this);

        onMoveConsumables?.Invoke(displacedConsumable, consumable, originTarget, dropTarget);
      }

      // Runs on both paths, so the last highlighted target is always unhighlighted.
      ClearTarget();
    }

    void SetTarget(ConsumableDragTarget target)
    {
      if (target == null)
        return;

      dragTarget = target;
      dragTarget.Highlight();
    }

    void ClearTarget()
    {
      if (dragTarget == null)
        return;

      dragTarget.Unhighlight();
      dragTarget = null;
    }

    public void ReleaseTarget()
    {
      if (currentDragTarget != null)
        currentDragTarget.ReleaseConsumable();
    }

    void ReturnToTarget()
    {
      if (currentDragTarget == null)
      {
        Debug.LogError("Trying to return consumable to target, but it's not held by a Drag Target!", this);
      }

      transform.localPosition = Vector3.zero;
    }

    Vector2 GetRelativePointerPos(Vector3 pointerPosition)
    {
      // Converts a screen point into the holding target's local space, using the camera cached in
      // StartDrag. currentDragTarget must be non-null here.
      RectTransformUtility.ScreenPointToLocalPointInRectangle(currentDragTarget.rectTransform, pointerPosition, dragCamera, out var relativePointerPosition);
      return relativePointerPosition;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
      if (!canDrag)
        return;

      // The isDragging check lets pointer-down and begin-drag share StartDrag without starting the
      // same drag twice.
      if (!isDragging)
        StartDrag(eventData.position);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
      if (!canDrag)
        return;

      if (!isDragging)
        StartDrag(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
      if (!canDrag)
        return;

      UpdateDrag(eventData.position);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
      if (!canDrag)
        return;

      if (isDragging)
        Drop();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      if (!canDrag)
        return;

      // Whichever of end-drag or pointer-up arrives first performs the drop; the other finds
      // isDragging false.
      if (isDragging)
        Drop();
    }
  }
}
