/*
 * Runs the consumables screen. It rebuilds the inventory slots from the run's inventory, adds one
 * new-consumable slot and one trash slot for each offered consumable, and wires every spawned
 * ConsumableView to its use and move callbacks. CanMoveConsumable sets the drag rules, and
 * completed moves become onTakeConsumable or onTrashConsumable events. Using a consumable empties
 * its inventory slot and runs the MapAbilityRunner on its ability. Reevaluate keeps Continue
 * disabled while any offered consumable still sits in its new-consumable slot, and Continue and
 * Cancel report only while the view is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.AssetManagement;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using UnityEngine.UI;
using Galnefen.Attributes;

namespace BeastBreaker.Roguelike.Prototype
{
  public class ConsumablesMenuView : Galnefen.OpenCloseView
  {
    public Action onContinue;
    public Action onCancel;
    public Action<Consumable> onTakeConsumable;
    public Action<Consumable> onTrashConsumable;


    [Cached]
    public Canvas canvas;
    public Galnefen.ToggleButton continueButton;
    public Galnefen.ToggleButton cancelButton;

    public PrefabPool newConsumablePool;
    public PrefabPool inventoryPool;
    public PrefabPool trashPool;

    /// <summary>
    /// Pool for the ConsumableView items themselves; the other three pools hold the slots they sit
    /// in.
    /// </summary>
    public PrefabPool consumablePool;

    /// <summary>
    /// True when ShowConsumables received a list, even an empty one. Only then can Reevaluate
    /// disable Continue.
    /// </summary>
    private bool hasNewConsumables = false;
    private List<ConsumableView> consumableViews => consumablePool.GetAll<ConsumableView>();
    private List<ConsumableDragTarget> newConsumableTargets => newConsumablePool.GetAll<ConsumableDragTarget>();
    private List<ConsumableDragTarget> inventoryTargets => inventoryPool.GetAll<ConsumableDragTarget>();
    private List<ConsumableDragTarget> trashTargets => trashPool.GetAll<ConsumableDragTarget>();
    public GameState gameState { get; private set; }
    public ConsumablesMenuController.Behavior behavior { get; private set; }

    protected override void OnEnable()
    {
      base.OnEnable();

      // Subscribed here and removed in OnDisable, so repeated enable and disable cycles never add
      // the handlers twice.
      continueButton.onConfirm += OnContinue;
      cancelButton.onConfirm += OnCancel;

      // ConsumableView caches its parent canvas's worldCamera when a drag starts, so this camera
      // is the one used to convert pointer positions.
      canvas.worldCamera = RoguelikeToolbox.I.run.camera;
    }

    protected override void OnDisable()
    {
      base.OnDisable();

      continueButton.onConfirm -= OnContinue;
      cancelButton.onConfirm -= OnCancel;
    }

    public void ShowConsumables(GameState gameState, ConsumablesMenuController.Behavior behavior, List<Consumable> newConsumables = null)
    {
      this.gameState = gameState;
      this.behavior = behavior;

      // Cancel shows for AddConsumables and ViewOnly; Continue shows for every behavior except
      // ViewOnly.
      cancelButton.gameObject.SetActive(behavior == ConsumablesMenuController.Behavior.AddConsumables || behavior == ConsumablesMenuController.Behavior.ViewOnly);
      continueButton.gameObject.SetActive(behavior != ConsumablesMenuController.Behavior.ViewOnly);

      hasNewConsumables = newConsumables != null;

      // clear out the old old
      ClearConsumableViews();
      // ClearConsumableViews runs first, so every view lets go of its slot before the slot pools
      // are despawned.
      inventoryPool.DespawnAll();
      trashPool.DespawnAll();
      newConsumablePool.DespawnAll();

      // One inventory slot per slot of the run; null entries leave an empty slot.
      for (int index = 0; index < gameState.runState.inventory.consumables.Count; ++index)
      {
        var target = inventoryPool.Spawn<ConsumableDragTarget>();
        if (index < gameState.runState.inventory.consumables.Count && gameState.runState.inventory.consumables[index] != null)
        {
          var consumable = gameState.runState.inventory.consumables[index];
          SpawnConsumableView(consumable, target);
        }
      }

      hasNewConsumables = newConsumables != null;
      if (hasNewConsumables)
      {
        foreach (var consumable in newConsumables)
        {
          var target = newConsumablePool.Spawn<ConsumableDragTarget>();
          SpawnConsumableView(consumable, target);

          // One trash slot per offered consumable, so all of them can be discarded at once: three
          // offered give three trash slots.
          trashPool.Spawn<ConsumableDragTarget>();
        }
      }

      // Sets Continue's state to match the freshly spawned slots.
      Reevaluate();
    }

    public void Reevaluate()
    {
      // Continue is re-enabled first and then disabled if any new-consumable slot still holds a
      // consumable. Without offered consumables it stays enabled.
      continueButton.interactable = true;

      if (hasNewConsumables)
      {
        if (newConsumableTargets.Any(t => t.consumable != null))
          continueButton.interactable = false;
      }
    }

    ConsumableView SpawnConsumableView(Consumable consumable, ConsumableDragTarget target)
    {
      ConsumableView consumableView = consumablePool.Spawn<ConsumableView>();
      consumableView.SetConsumable(consumable);

      // The lambda captures this view. Because += adds to whatever handler is already there, every
      // teardown path nulls onUse before the view goes back to the pool.
      consumableView.onUse += () => { UseConsumable(consumableView); };

      consumableView.canMoveConsumable = CanMoveConsumable;
      consumableView.onMoveConsumables = OnMoveConsumables;
      // Views cannot be dragged under ViewOnly; every other behavior allows it.
      consumableView.canDrag = behavior != ConsumablesMenuController.Behavior.ViewOnly;

      target.HoldConsumable(consumableView, true);

      return consumableView;
    }

    void UseConsumable(ConsumableView consumableView)
    {
      var result = UseConsumable(consumableView.consumable);

      // Only a successful use removes the view. The view first drops its callbacks and its slot,
      // then returns to the pool, and Continue is re-evaluated.
      if (result)
      {
        consumableView.onUse = null;
        consumableView.canMoveConsumable = null;
        consumableView.onMoveConsumables = null;
        consumableView.ReleaseTarget();
        consumablePool.Despawn(consumableView);
        Reevaluate();
      }
    }

    bool UseConsumable(Consumable consumable)
    {
      // Its slot is emptied before the checks, so the consumable leaves the inventory even when it
      // turns out to have no ability or runner and false is returned. The slot stays (as
      // Consumable.OnUsedUp leaves it), so the run keeps its number of consumable slots.
      var slot = gameState.runState.inventory.consumables.IndexOf(consumable);
      if (slot != -1)
        gameState.runState.inventory.consumables[slot] = null;

      if (consumable == null)
      {
        Debug.LogWarning("Attempted to use null consumable");
        return false;
      }

      if (consumable.ability == null)
      {
        Debug.LogWarning($"Consumable {consumable.displayName} does not have an ability");
        return false;
      }

      // The ability must carry a MapAbilityRunner component; without one the method warns and
      // returns false.
      var abilityRunner = consumable.ability.GetComponent<MapAbilityRunner>();
      if (abilityRunner == null)
      {
        Debug.LogWarning($"Consumable {consumable.displayName} does not have a MapAbilityRunner");
        return false;
      }

      abilityRunner.Run();

      return true;
    }

    void ClearConsumableViews()
    {
      foreach (var consumableView in consumableViews)
      {
        // Callbacks are nulled because pooled views are reused and onUse is added to, not
        // replaced, when a view is spawned again.
        consumableView.onUse = null;
        consumableView.canMoveConsumable = null;
        consumableView.onMoveConsumables = null;
        consumableView.ReleaseTarget();
      }

      consumablePool.DespawnAll();
    }

    /// <summary>
    /// Same teardown as after a successful use: detach the callbacks and the slot, then return the
    /// view to the pool.
    /// </summary>
    void DespawnConsumableView(ConsumableView consumableView)
    {
      consumableView.onUse = null;
      consumableView.canMoveConsumable = null;
      consumableView.onMoveConsumables = null;
      consumableView.ReleaseTarget();
      consumablePool.Despawn(consumableView);
    }

    /// <summary>
    /// Example: an offered consumable dropped on an empty inventory slot that accepts it is
    /// allowed. The same drop onto an occupied inventory slot is refused, as is any drop onto a
    /// new-consumable slot.
    /// </summary>
    bool CanMoveConsumable(Consumable consumable, ConsumableDragTarget oldTarget, ConsumableDragTarget newTarget)
    {
      // Returning true for the origin lets it be highlighted during a drag; Drop then treats that
      // as no move.
      if (newTarget == oldTarget)
        return true;

      if (!newTarget.IsValidConsumable(consumable))
        return false;

      if (newTarget.targetType == ConsumableDragTarget.DragTargetType.NewConsumable) // Can't go directly back to new consumables, not even to swap!
        return false;

      if (newTarget.consumable != null)
      {
        if (!oldTarget.IsValidConsumable(newTarget.consumable)) // The new target's consumable needs to be be able to go to the oldTarget!
          return false;

        if (oldTarget.targetType == ConsumableDragTarget.DragTargetType.NewConsumable) // We can only swap if the consumables we're swapping are both coming from inventory!
          return false;
      }

      return true;
    }

    /// <summary>
    /// Called as (displaced, dragged, origin, drop). The displaced consumable now sits in the
    /// origin slot and the dragged one in the drop slot, so each gets an event for its new place.
    /// </summary>
    void OnMoveConsumables(Consumable consumable1, Consumable consumable2, ConsumableDragTarget target1, ConsumableDragTarget target2)
    {
      if (target1 == target2)
        return;

      TriggerMoveEvents(consumable1, target1);
      TriggerMoveEvents(consumable2, target2);
      Reevaluate();
    }

    void TriggerMoveEvents(Consumable consumable, ConsumableDragTarget target)
    {
      // Null means an empty slot took part in the move, so nothing is reported for it.
      if (consumable == null)
        return;

      // Only Inventory and Trash raise events; any other slot type is ignored. Swapping two
      // inventory consumables reports a take for both.
      switch (target.targetType)
      {
        case ConsumableDragTarget.DragTargetType.Inventory:
          Debug.Log($"Take {consumable}");
          onTakeConsumable?.Invoke(consumable);
          break;
        case ConsumableDragTarget.DragTargetType.Trash:
          Debug.Log($"Trash {consumable}");
          onTrashConsumable?.Invoke(consumable);
          break;
      }
    }

    void OnContinue()
    {
      // isOpen comes from OpenCloseView; presses while the view is not open are ignored.
      if (isOpen)
      {
        onContinue?.Invoke();
      }
    }

    void OnCancel()
    {
      if (isOpen)
      {
        onCancel?.Invoke();
      }
    }
  }
}
