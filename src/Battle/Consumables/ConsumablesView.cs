/*
 * Shows one pooled slot for each consumable the avatar holds and passes slot toggles on through
 * onConsumableToggled, together with the consumable's ability. SetAvatar must be called first. It
 * subscribes to the avatar's add and remove events, which keep the slots list in step, and
 * OnDestroy removes those subscriptions. EnableAll and DisableAll set whether each slot's button
 * can be used.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using UnityAsync;
using UnityEngine;
using Await = UnityAsync.Await;
using Avatar = BeastBreaker.Player.Avatar;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Player;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.Battle.Consumables
{
  public class ConsumablesView : MonoBehaviour
  {
    [SerializeField]
    private PrefabPool slotPool = null;

    [SerializeField, Cached]
    private ToggleButtonGroup toggleButtonGroup = null;

    private Avatar avatar = null;
    public event Action<Ability, bool> onConsumableToggled = null;

    private List<ConsumableSlotView> slots = new List<ConsumableSlotView>();

    public void SetAvatar(Avatar avatar)
    {
      this.avatar = avatar;

      avatar.onConsumableAdded += OnConsumableAdded;
      avatar.onConsumableRemoved += OnConsumableRemoved;
    }

    private void OnDestroy()
    {
      if (avatar == null) { return; }

      avatar.onConsumableAdded -= OnConsumableAdded;
      avatar.onConsumableRemoved -= OnConsumableRemoved;
    }

    private async Task OnConsumableAdded(Consumable consumable)
    {
      ConsumableSlotView slot = slotPool.Spawn<ConsumableSlotView>();

      slot.SetConsumable(consumable);
      slot.onToggled += OnSlotToggled;

      slots.Add(slot);

      // Waiting one update lets the spawned slot settle under this transform before the toggle
      // group rebuilds its sorted list from it.
      await Await.NextUpdate();

      toggleButtonGroup.BuildSortedToggleList(transform as RectTransform);
    }

    private async Task OnConsumableRemoved(Consumable consumable)
    {
      // Slots are matched by consumable reference, so the first slot holding this exact consumable
      // is the one removed.
      int index = slots.FindIndex(x => x.consumable == consumable);
      
      // The slot is cleared and unhooked before it goes back to the pool, so a reused slot starts
      // without this consumable or this handler.
      slots[index].SetConsumable(null);
      slots[index].onToggled -= OnSlotToggled;

      slotPool.Despawn(slots[index]);
      slots.RemoveAt(index);
    }

    public void EnableAll()
    {
      foreach (ConsumableSlotView slot in slots)
      {
        // A slot is usable only if its ability has not been used this turn.
        slot.button.isUsable = !slot.consumable.ability.usedThisTurn.value;
      }
    }

    public void DisableAll()
    {
      foreach (ConsumableSlotView slot in slots)
      {
        slot.button.isUsable = false;
      }
    }

    public ConsumableSlotView GetConsumableView(ConsumableAbility ability)
    {
      // Returns null when no slot holds the ability; SingleOrDefault throws if more than one slot
      // does.
      return slots.SingleOrDefault(s => s.consumable.ability == ability);
    }

    private void OnSlotToggled(Consumable consumable, bool isOn)
    {
      onConsumableToggled?.Invoke(consumable.ability, isOn);
    }
  }
}
