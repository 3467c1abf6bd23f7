/*
 * Holds designer data for an armor set asset: display text, an addressable icon, a slot count and
 * the battle prefab, always sized Medium.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Armor Set")]
    public class LegacyArmorSetData : LegacyEquipment
    {
        [TextArea]
        public string description;

        public AssetReferenceSprite icon;

        public int snailSlots;

        [Header("Battle")]
        public AssetReferenceGameObject battlePrefab;

        public override EquipmentSize size => EquipmentSize.Medium;
    }
}
