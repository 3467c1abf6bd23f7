/*
 * A general draggable UI item that a DraggableTarget holds and that the player can move to another
 * target. A drag starts on pointer-down or begin-drag and tracks the pointer in the holding
 * target's local space. While it runs, the item highlights the closest overlapping target that
 * canMoveDraggable allows. On release it either snaps back or hands itself to the new target,
 * which swaps any occupant into the origin, and the move is reported through onMoveDraggable.
 * onDragStart and onDragEnd bracket every drag that actually starts.
 */
using System;
using Galnefen;
using Galnefen.Attributes;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BeastBreaker.Roguelike.Prototype
{
  public class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
  {
    public delegate void DragCallback(Draggable partView);
    Vector2 dragOffset = Vector2.zero;

    /// <summary>
    /// Called with (this, origin, candidate) for every active target on each update. It is invoked
    /// without a null check, so it must be set whenever canDrag is true.
    /// </summary>
    public Func<Draggable, DraggableTarget, DraggableTarget, bool> canMoveDraggable;
    /// <summary>
    /// Receives (displaced draggable or null, origin target, this, drop target); the argument order
    /// differs from canMoveDraggable's.
    /// </summary>
    public Action<Draggable, DraggableTarget, Draggable, DraggableTarget> onMoveDraggable;

    public DragCallback onDragStart;
    public DragCallback onDragEnd;

    [Cached] public RectTransform rectTransform;

    const float dragOffsetY = 50;

    [Header("Dragging")]
    public bool    canDrag;
    [SerializeField, SortingLayer] string dragLayer;

    Camera         dragCamera;
    Canvas         dragCanvas;

    public bool                   isDragging { get; private set; }
    public DraggableTarget        currentDragTarget { get; set; }
    DraggableTarget               dragTarget;

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void OnDestroy()
    {
      // Unlinks the item from its holding target, so the target is not left pointing at a
      // destroyed item.
      ReleaseTarget();
    }

    public void ReleaseTarget()
    {
      if (currentDragTarget != null)
        currentDragTarget.ReleaseDraggable();
    }

    void StartDrag(Vector2 pointerPosition)
    {
      if (currentDragTarget == null)
      {
        Debug.LogError("Trying to drag card, but it's not held by a Drag Target!", this);
        return;
      }

      var parentCanvas = GetComponentInParent<Canvas>();
      dragCamera = parentCanvas.worldCamera;

      // With the item at (0,0) and the pointer at (-20,30), the offset is (20,20), and the first
      // update places the item at (0,50). HoldDraggable parents the item to the target's rect, so
      // target space and the item's local space coincide.
      dragOffset = (Vector2) rectTransform.localPosition - GetRelativePointerPos(pointerPosition) + Vector2.up * dragOffsetY;

      // An added Canvas with overrideSorting lifts the item onto dragLayer while dragging; Drop
      // destroys it.
      dragCanvas = gameObject.AddComponent<Canvas>();
      dragCanvas.overrideSorting = true;
      dragCanvas.sortingLayerName = dragLayer;
      dragCanvas.additionalShaderChannels = parentCanvas.additionalShaderChannels;

      isDragging = true;

      UpdateDrag(pointerPosition);

      // Fires after the first UpdateDrag, so listeners already see the initial position and
      // highlight.
      onDragStart?.Invoke(this);
    }

    void UpdateDrag(Vector2 pointerPosition)
    {
      var relativePointerPosition = GetRelativePointerPos(pointerPosition);
      var pointerWorldPosition = currentDragTarget.rectTransform.TransformPoint(relativePointerPosition);
      transform.localPosition = relativePointerPosition + dragOffset;

      // activeTargets is null when no DraggableTarget is enabled, hence the check.
      var checkList = DraggableTarget.activeTargets;
      if (checkList != null)
      {
        DraggableTarget  closestTarget = null;
        var       closestDistance = float.MaxValue;
        foreach(var target in checkList)
        {
          if (!canMoveDraggable(this, currentDragTarget, target))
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

        // The highlight changes only when the closest target changes.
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
        // Read before HoldDraggable moves the occupant to the origin and relinks this item, so the
        // callback still gets the old arrangement.
        var originTarget = currentDragTarget;
        var dropTarget = dragTarget;
        var displacedDraggable = dragTarget.currentDraggable;

        dragTarget.HoldDraggable(this);

        onMoveDraggable?.Invoke(displacedDraggable, originTarget, this, dropTarget);
      }

      // Clears the highlight on both paths; onDragEnd then fires last.
      ClearTarget();

      onDragEnd?.Invoke(this);
    }

    void SetTarget(DraggableTarget target)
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


    void ReturnToTarget()
    {
      if (currentDragTarget == null)
      {
        Debug.LogError("Trying to return draggable sto target, but it's not held by a Drag Target!", this);
      }

      // Zero local position centres the item on its holding target, whose rect is its parent.
      transform.localPosition = Vector3.zero;
    }

    Vector2 GetRelativePointerPos(Vector3 pointerPosition)
    {
      // Converts a screen point into the holding target's local space, using the camera cached at
      // drag start.
      RectTransformUtility.ScreenPointToLocalPointInRectangle(currentDragTarget.rectTransform, pointerPosition, dragCamera, out var relativePointerPosition);
      return relativePointerPosition;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
      if (!canDrag)
        return;

      // isDragging keeps pointer-down and begin-drag from starting the same drag twice.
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

      // Whichever of pointer-up or end-drag arrives first performs the drop; the other finds
      // isDragging false.
      if (isDragging)
        Drop();
    }
  }
}
