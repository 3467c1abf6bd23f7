/*
 * Addressable reference typed to CompanionData assets, so only that asset type loads.
 */
using BeastBreaker.Data;

namespace BeastBreaker.AssetManagement {
    [System.Serializable]
    public class AssetReferenceCompanionData : UnityEngine.AddressableAssets.AssetReferenceT<CompanionData> {
        public AssetReferenceCompanionData(string guid) : base(guid) {
        }
    }
}
