/*
 * Shop screen that lists relics and consumables for sale as pooled purchase panels in two areas
 * and forwards purchases as events carrying the item. SetRelics and SetConsumables rebuild a list
 * from scratch, RemoveRelic and RemoveConsumable drop a single sold item, and SetResources enables
 * or disables each panel's buy button from the money on hand and free consumable slots.
 * SetResources only touches panels that exist when it runs, so it has to run again after the lists
 * change for new panels to reflect the money.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype
{
    public class ShopActivityView : OpenCloseView
    {
        [SerializeField]
        private Transform relicsArea;
        [SerializeField] 
        private Transform consumablesArea;
        
        [SerializeField] 
        private ToggleButton continueButton;
        
        [SerializeField] 
        private ObjectPool purchasePanelPool;
        
        public event Action onContinue;
        public event Action<Relic> onPurchaseRelic;
        public event Action<Consumable> onPurchaseConsumable;

        private List<PurchasePanelView> relicPanels = new();
        private List<PurchasePanelView> consumablePanels = new();

        protected override void Awake()
        {
            base.Awake();

            // Clears whatever children the areas hold in the scene before any panel is spawned, so
            // only pooled panels appear there.
            foreach (Transform child in relicsArea)
            {
                Destroy(child.gameObject);
            }
            
            foreach (Transform child in consumablesArea)
            {
                Destroy(child.gameObject);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            
            continueButton.onConfirm += OnContinue;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            continueButton.onConfirm -= OnContinue;
        }

        public void SetRelics(List<Relic> relics)
        {
            foreach (var panel in relicPanels)
            {
                // The handler is cleared before despawning so a panel reused from the pool does
                // not also fire the old relic's purchase.
                panel.onPurchase = null;
                purchasePanelPool.Despawn(panel);
            }
            relicPanels.Clear();

            foreach (var relic in relics)
            {
                var panel = purchasePanelPool.Spawn<PurchasePanelView>();
                panel.transform.SetParent(relicsArea);
                panel.SetPurchasableItem(relic);
                panel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                
                panel.onPurchase += () =>
                {
                    // Reads panel.relic when clicked, so the event carries whatever item the panel
                    // holds at that moment.
                    onPurchaseRelic?.Invoke(panel.relic);
                };
                
                relicPanels.Add(panel);
            }
        }
        
        public void SetConsumables(List<Consumable> consumables)
        {
            foreach (var panel in consumablePanels)
            {
                panel.onPurchase = null;
                purchasePanelPool.Despawn(panel);
            }
            consumablePanels.Clear();

            foreach (var consumable in consumables)
            {
                var panel = purchasePanelPool.Spawn<PurchasePanelView>();
                panel.transform.SetParent(consumablesArea);
                panel.SetPurchasableItem(consumable);
                panel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                
                panel.onPurchase += () =>
                {
                    onPurchaseConsumable?.Invoke(panel.consumable);
                };
                
                consumablePanels.Add(panel);
            }
        }

        public void RemoveConsumable(Consumable consumable)
        {
            // Matched with ==; if no panel holds the consumable, nothing happens.
            var panel = consumablePanels.Find(x => x.consumable == consumable);
            if (panel != null)
            {
                panel.onPurchase = null;
                consumablePanels.Remove(panel);
                purchasePanelPool.Despawn(panel);
            }
        }

        public void RemoveRelic(Relic relic)
        {
            var panel = relicPanels.Find(x => x.relic == relic);
            if (panel != null)
            {
                panel.onPurchase = null;
                relicPanels.Remove(panel);
                purchasePanelPool.Despawn(panel);
            }
        }

        public void SetResources(int money, bool hasConsumableSlots)
        {
            foreach (var panel in relicPanels)
            {
                // A cost equal to the money still allows buying: with money 100, a 100-cost relic
                // is enabled and a 101-cost one disabled.
                if (panel.relic.shopCost > money)
                {
                    panel.DisablePurchaseButton();
                }
                else
                {
                    panel.EnablePurchaseButton();
                }
            }
            
            foreach (var panel in consumablePanels)
            {
                // Consumables also need a free slot; without one every consumable panel is
                // disabled whatever the money.
                if (!hasConsumableSlots || panel.consumable.shopCost > money)
                {
                    panel.DisablePurchaseButton();
                }
                else
                {
                    panel.EnablePurchaseButton();
                }
            }
        }

        private void OnContinue()
        {
            onContinue?.Invoke();
        }
    }
}
