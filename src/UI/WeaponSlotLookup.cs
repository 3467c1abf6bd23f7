/*
 * Asset holding display data for each weapon type, plus one armor icon and name, used to look up
 * names and load icon sprites. Each weapon lookup finds the single entry for the type and either
 * returns a string from it or starts an asynchronous sprite load through the asset manager in the
 * HomeBase group.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.UI
{
    public class WeaponSlotLookup : ScriptableObject
    {
        public WeaponSlotData[] weapons;
        
        public AssetReferenceSprite armorIcon;
        public string armorName;

        [System.Serializable]
        public class WeaponSlotData
        {
            public WeaponType weaponType;
            public AssetReferenceSprite weaponIcon;
            /// <summary>
            /// Indexed by slot number in GetIcon, so it must cover every slot index that callers
            /// ask for.
            /// </summary>
            public AssetReferenceSprite[] slotIcon;
            public string weaponName;
            public string kitName;
            /// <summary>
            /// UnlockEquipmentView reads partNames at index 0 or 1 and componentNames at a slot
            /// number.
            /// </summary>
            public string[] partNames;
            public string[] componentNames;
        }

        public Task<Sprite> GetIcon(WeaponType weaponType, int slotIndex)
        {
            // SingleOrDefault throws when two entries share a weapon type, so each type may appear
            // at most once; a missing type yields null.
            var weapon = weapons.SingleOrDefault(w => w.weaponType == weaponType);

            return BBAssetManager.I.Load<Sprite>(
                weapon.slotIcon[slotIndex],
                BBAssetGroup.HomeBase,
                $"icon for weapon slot \"{weaponType} {slotIndex}\" in lookup table \"{name}\"");
        }
        
        /// <summary>
        /// Returns the load task without awaiting it, so callers await the sprite themselves.
        /// </summary>
        public Task<Sprite> GetIcon(WeaponType weaponType)
        {
            var weapon = weapons.SingleOrDefault(w => w.weaponType == weaponType);

            return BBAssetManager.I.Load<Sprite>(
                weapon.weaponIcon,
                BBAssetGroup.HomeBase,
                $"icon for weapon \"{weaponType}\" in lookup table \"{name}\"");
        }

        public Task<Sprite> GetArmorIcon()
        {
            return BBAssetManager.I.Load<Sprite>(
                armorIcon,
                BBAssetGroup.HomeBase,
                $"icon for armor in lookup table \"{name}\"");
        }

        public string GetArmorName()
        {
            return armorName;
        }

        public string GetWeaponName(WeaponType weaponType)
        {
            var weapon = weapons.SingleOrDefault(w => w.weaponType == weaponType);

            return weapon.weaponName;
        }
        
        public string GetKitName(WeaponType weaponType)
        {
            var weapon = weapons.SingleOrDefault(w => w.weaponType == weaponType);
            
            return weapon.kitName;
        }
        
        public string GetPartName(WeaponType weaponType, int partIndex)
        {
            var weapon = weapons.SingleOrDefault(w => w.weaponType == weaponType);

            return weapon.partNames[partIndex];
        }
        
        public string GetComponentName(WeaponType weaponType, int compIndex)
        {
            var weapon = weapons.SingleOrDefault(w => w.weaponType == weaponType);

            return weapon.componentNames[compIndex];
        }
    }
}
