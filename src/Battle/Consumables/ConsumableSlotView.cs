/*
 * Shows one consumable in a toggleable ability slot, with its icon loaded asynchronously and its
 * remaining uses, and hands the consumable's ability to the toggle base class.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Battle.Consumables {
    public class ConsumableSlotView : AbilityToggle {
        [SerializeField] private Image icon;
        [SerializeField] private ResourceView usesView;

        public Consumable consumable { get; private set; }

        public override Ability ability => consumable?.ability;

        /// <summary>
        /// Passing null empties the slot by hiding the icon and clearing the uses display, and
        /// ability then reports null as well.
        /// </summary>
        public void SetConsumable(Consumable consumable) {
            this.consumable = consumable;

            if (consumable == null) {
                icon.enabled = false;
                usesView.ClearResource();
                return;
            }
            
            usesView.SetResource(consumable.uses);

            // The icon stays disabled until the sprite finishes loading, so the previous sprite is
            // not shown while the new one loads.
            icon.enabled = false;
            BBAssetManager.I.Load(consumable.icon, (Sprite asset) => {
                icon.sprite = asset;
                icon.enabled = true;
            }, BBAssetGroup.Battle, $"icon for consumable \"{consumable.assetName}\"");
        }

        public void Clear() {
            SetConsumable(null);
        }
    }
}
