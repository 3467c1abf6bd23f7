using BeastBreaker.Data;

namespace BeastBreaker.AssetManagement {
    /// <summary>
    /// Serializable reference to a conversation asset.
    /// </summary>
    [System.Serializable]
    public class AssetReferenceDialogueData : UnityEngine.AddressableAssets.AssetReferenceT<DialogueDataObj> {
        public AssetReferenceDialogueData(string guid) : base(guid) {
        }
    }
}
