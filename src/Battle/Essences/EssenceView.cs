/*
 * HUD icon that mirrors an avatar's current essence. SetAvatar moves the essence-changed
 * subscription from any earlier avatar to the new one and refreshes at once. Each change shows or
 * hides the view and loads the essence's icon asynchronously. The tooltip from the base class uses
 * the stored essence's display name and description.
 */
using System;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.UI;
using Galnefen.Attributes;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Battle.Essences {
    public class EssenceView : ShowTooltipWhenSelected {
        [SerializeField, Cached] private Image icon;
        [SerializeField, Cached] private GameObject upgradeFrame;

        private Essence essence;
        private Avatar targetAvatar;

        protected override void Awake() {
            base.Awake();
            // Starts hidden until an avatar holding an essence is assigned.
            gameObject.SetActive(false);
        }

        public void SetAvatar(Avatar avatar) {
            // Unsubscribing from the old avatar stops its later essence changes from overwriting
            // this view.
            if (targetAvatar != null) {
                targetAvatar.onEssenceChanged -= OnEssenceChanged;
            }

            targetAvatar = avatar;
            
            if (targetAvatar != null) {
                targetAvatar.onEssenceChanged += OnEssenceChanged;
                OnEssenceChanged(targetAvatar.essence);
            }
        }

        private async void OnEssenceChanged(Essence essence) {
            this.essence = essence;
            gameObject.SetActive(essence != null);

            if (essence != null && essence.data == null) {
                throw new Exception($"Essence {essence} has a null data field!");
            }

            if (essence != null) {
                upgradeFrame.SetActive(false);

                // The icon is disabled until the load completes, so the previous essence's sprite
                // is not shown while the new one loads.
                icon.enabled = false;
                BBAssetManager.I.Load(essence.data.icon, (Sprite asset) => {
                    icon.sprite = asset;
                    icon.enabled = true;
                }, BBAssetGroup.Battle, $"icon for essence \"{essence.data.name}\"");
            }
        }

        protected override TooltipDetail GetTooltipDetails() {
            return new TooltipDetail {
                title = essence.data.displayName,
                description = essence.data.description
            };
        }
    }
}
