/*
 * Addressable reference that resolves a prefab to its Essence component.
 */
using BeastBreaker.Battle.Essences;

namespace BeastBreaker.AssetManagement {
    [System.Serializable]
    public class AssetReferenceEssence : AssetReferenceComponent<Essence> {
        public AssetReferenceEssence(string guid) : base(guid) {
        }
    }
}
