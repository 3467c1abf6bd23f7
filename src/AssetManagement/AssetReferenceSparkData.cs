/*
 * Addressable reference typed to SparkData assets, so only that asset type loads.
 */
using BeastBreaker.Data;

namespace BeastBreaker.AssetManagement {
    [System.Serializable]
    public class AssetReferenceSparkData : UnityEngine.AddressableAssets.AssetReferenceT<SparkData> {
        public AssetReferenceSparkData(string guid) : base(guid) {
        }
    }
}
