/*
 * Drives the player's HUD. Health is bound once in Init, while charge, charge per turn, block and
 * status effects are bound to the fight avatar at each fight start. The block, charge and effect
 * elements are visible only during a fight. Weapon part and consumable slot views are rebuilt from
 * object pools whenever the run inventory's lists change, through handlers subscribed in Init and
 * removed in OnDestroy; a rebuild outside a fight leaves every weapon button unusable.
 */
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Battle;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Data;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker
{
    public class PlayerHudView : MonoBehaviour
    {
        #region Inspector
    
        public StatusEffectListView statusEffectListView;
        public ResourceView healthDisplay;
        public ResourceView healthDelayDisplay;
        public ResourceView blockDisplay;
        public ResourceView chargeDisplay;
        public ResourceView chargePerTurnDisplay;

        public GameObject effectsParent;
        
        #endregion

        /// <summary>
        /// Rebuilt wholesale on every refresh. Views held elsewhere go stale after a list change,
        /// since their objects have gone back to the pool.
        /// </summary>
        public List<WeaponPartView> weaponViews { get; private set; } = new();
        public List<ConsumableSlotView> consumableViews { get; private set; } = new();

        public ObjectPool weaponPartPool;
        public ObjectPool consumableSlotPool;
        private bool isInFight;
        
        public void Init(RunState runState)
        {
            healthDisplay.SetResource(runState.avatar.health);
            healthDelayDisplay.SetResource(runState.avatar.health);
            
            RoguelikeToolbox.I.runState.inventory.equippedWeapons.onListChanged += RefreshAbilities;
            RoguelikeToolbox.I.runState.inventory.consumables.onListChanged += RefreshConsumables;
            RefreshAbilities();
            RefreshConsumables();

            SetBattleHudVisible(false);
        }
        
        private void OnDestroy()
        {
            // Unity's bool check on the toolbox is false once it has been destroyed, so
            // unsubscribing is skipped during teardown instead of touching a dead object.
            if (RoguelikeToolbox.I)
            {
                RoguelikeToolbox.I.runState.inventory.equippedWeapons.onListChanged -= RefreshAbilities;
                RoguelikeToolbox.I.runState.inventory.consumables.onListChanged -= RefreshConsumables;
            }
        }

        public void OnFightStart()
        {
            isInFight = true;
            
            SetBattleHudVisible(true);
            var avatar = FightManager.I.avatar;
            chargeDisplay.SetResource(avatar.charge);
            chargePerTurnDisplay.SetResource(avatar.chargePerTurn);
            blockDisplay.SetResource(avatar.entity.block);
            statusEffectListView.SetAvatar(avatar);
        }

        public void OnFightEnd()
        {
            isInFight = false;
            
            SetBattleHudVisible(false);
            statusEffectListView.Clear();
            // isInFight is already false here, so this rebuild ends with every ability button
            // disabled.
            RefreshAbilities();
        }

        private void SetBattleHudVisible(bool visible)
        {
            effectsParent.SetActive(visible);
            chargeDisplay.gameObject.SetActive(visible);
            blockDisplay.gameObject.SetActive(visible);
        }
        
        
        private void RefreshAbilities()
        {
            weaponPartPool.DespawnAll();
            weaponViews.Clear();
            // Null slots are skipped and the list is copied before iterating. Equipped [A, null,
            // B] gives two views, A then B, so weaponViews indices need not match slot indices.
            foreach (var part in RoguelikeToolbox.I.runState.inventory.equippedWeapons.Where(x => x != null).ToList())
            {
                var view = weaponPartPool.Spawn<WeaponPartView>();
                view.SetWeaponPart(part);
                weaponViews.Add(view);
            }

            if (!isInFight)
            {
                DisableAllAbilities();
            }
        }

        private void DisableAllAbilities()
        {
            foreach (var weaponView in weaponViews)
            {
                weaponView.button.isUsable = false;
            }
        }

        private void RefreshConsumables()
        {
            consumableSlotPool.DespawnAll();
            consumableViews.Clear();
            // Unlike weapons, nothing is filtered: every inventory entry, null or not, gets a
            // slot, so consumableViews[i] pairs with consumables[i].
            var count = RoguelikeToolbox.I.runState.inventory.consumables.Count;
            for (int i = 0; i < count; i++)
            {
                var view = consumableSlotPool.Spawn<ConsumableSlotView>();
                view.SetConsumable(RoguelikeToolbox.I.runState.inventory.consumables[i]);
                consumableViews.Add(view);
            }
        }
    }
}
