/*
 * Addressable reference typed to LegacyEquipment assets, so only that asset type loads.
 */
using BeastBreaker.Data.Equipment;

namespace BeastBreaker.AssetManagement {
    [System.Serializable]
    public class AssetReferenceEquipment : UnityEngine.AddressableAssets.AssetReferenceT<LegacyEquipment> {
        public AssetReferenceEquipment(string guid) : base(guid) {
        }
    }
}
