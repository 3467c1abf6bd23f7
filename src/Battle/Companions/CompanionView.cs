/*
 * Shows one companion's icon in the battle UI, with an overlay that follows the companion's used
 * state and a tooltip built from its data.
 */
namespace BeastBreaker.Battle.Companions {
    using Data;
    using UnityEngine;
    using UnityEngine.UI;
    using AssetManagement;
    using UI;
    using Shared;

    public class CompanionView : ShowTooltipWhenSelected {
        [SerializeField] private Image icon;
        [SerializeField] private GameObject upgradeFrame;
        [SerializeField] private GameObject usedOverlay;

        private BattleCompanion companion;

        private CompanionDataInstance dataInstance;

        public async void Init(BattleCompanion companion) {
            this.companion = companion;

            companion.onUsedChanged += OnUsedChanged;
            
            // The tooltip reads this wrapper, which marks the companion as not upgraded, and the
            // upgrade frame follows the same flag.
            dataInstance = new CompanionDataInstance {
                data = companion.companionData,
                isUpgraded = false
            };

            usedOverlay.SetActive(false);
            upgradeFrame.SetActive(dataInstance.isUpgraded);

            // The icon stays hidden until the asynchronous load hands back the sprite in its
            // callback.
            icon.enabled = false;
            BBAssetManager.I.Load<Sprite>(dataInstance.data.icon, asset => {
                icon.sprite = asset;
                icon.enabled = true;
            }, BBAssetGroup.Battle, $"icon for companion \"{dataInstance.data.name}\"");
        }

        private void OnUsedChanged(bool isUsed) {
            usedOverlay.SetActive(isUsed);
        }

        protected override TooltipDetail GetTooltipDetails() {
            return dataInstance.GetTooltipDetail(true, false, true);
        }
    }
}
