/*
 * Addressable reference that resolves a prefab to its Avatar component.
 */
using BeastBreaker.Player;

namespace BeastBreaker.AssetManagement {
    [System.Serializable]
    public class AssetReferenceAvatar : AssetReferenceComponent<Avatar> {
        public AssetReferenceAvatar(string guid) : base(guid) {
        }
    }
}
