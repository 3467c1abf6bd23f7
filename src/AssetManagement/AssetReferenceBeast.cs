/*
 * Addressable reference that resolves a prefab to its Beast component.
 */
using BeastBreaker.Beasts;

namespace BeastBreaker.AssetManagement {
    [System.Serializable]
    public class AssetReferenceBeast : AssetReferenceComponent<Beast> {
        public AssetReferenceBeast(string guid) : base(guid) {
        }
    }
}
