/*
 * Tooltip-carrying icon for one armor set instance. Show stores the instance, copies its tooltip
 * detail into the inherited tooltip field, shows the upgrade frame only for upgraded sets, and
 * loads the set's icon sprite asynchronously.
 */
using Galnefen;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Player;
using BeastBreaker.Shared;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Galnefen.Localization;

namespace BeastBreaker.UI.ArmorSelection
{
    public class EquippedArmorSetView : TooltipIcon
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private GameObject upgradeFrame;

        private ArmorSetDataInstance armorSet;

        public void Show(ArmorSetDataInstance armorSet)
        {
            this.armorSet = armorSet;
            this.tooltipDetail = armorSet.GetTooltipDetail();
            
            if(upgradeFrame != null)
            {
                upgradeFrame.SetActive(armorSet.isUpgraded);
            }

            // Both references are null-checked, so a prefab may leave out the frame or the icon.
            if(this.icon != null)
            {
                // The image stays disabled until its sprite arrives, so it never shows a blank or
                // old sprite while loading.
                icon.enabled = false;
                // The load is grouped under HomeBase and labelled with the armor's name.
                BBAssetManager.I.Load(armorSet.data.icon, (asset) => {
                    icon.sprite = asset;
                    icon.enabled = true;
                }, BBAssetGroup.HomeBase, $"icon for armor \"{armorSet.data.name}\"");
            }
        }
    }
}
