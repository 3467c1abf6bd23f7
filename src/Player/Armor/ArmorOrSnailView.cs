/*
 * Shows the icon of either an armor set or a snail charm and supplies the matching tooltip when
 * the view is selected. Each setter stores its data, sets the upgrade frame and starts an
 * asynchronous icon load whose callback assigns the sprite when it arrives. GetTooltipDetails
 * checks the armor field first, then the snail field, and returns null when neither has been set.
 */
using UnityEngine;
using UnityEngine.UI;

using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Shared;
using BeastBreaker.UI;

namespace BeastBreaker.Player.Armor
{
    public class ArmorOrSnailView : ShowTooltipWhenSelected
    {
        public Image icon;
        public GameObject upgradeFrame;
            
        private LegacyArmorSetData armorSet;
        private SnailCharmData snailCharm;
        
        public void SetArmor(LegacyArmorSetData armorSet)
        {
            this.armorSet = armorSet;
            
            // The frame shows when the player's equipment reports this armor set as upgraded.
            upgradeFrame.SetActive(GlobalGameData.I.avatarData.equipment.IsEquipmentUpgraded(armorSet));
            
            BBAssetManager.I.Load<Sprite>(armorSet.icon, (asset) =>
                {
                    icon.sprite = asset;
                },
                BBAssetGroup.Battle, "icon for armor set \"" + armorSet.name + "\"");
        }
        
        public void SetSnail(SnailCharmData snailCharm)
        {
            this.snailCharm = snailCharm;
            
            // Snail charms never show the upgrade frame.
            upgradeFrame.SetActive(false);
            
            BBAssetManager.I.Load<Sprite>(snailCharm.icon, (asset) =>
                {
                    icon.sprite = asset;
                },
                BBAssetGroup.Battle, "icon for snail charm \"" + snailCharm.name + "\"");
        }
        
        protected override TooltipDetail GetTooltipDetails()
        {
            if (armorSet != null)
            {
                // The detail is built from the equipment's current armor set instance; the stored
                // field only decides that this branch is taken.
                return ArmorSetDataInstance.GetCurrent(GlobalGameData.I.avatarData.equipment).GetTooltipDetail();
            }
            else if (snailCharm != null)
            {
                return snailCharm.GetTooltipDetail();
            }
            
            return null;
        }
    }
}
