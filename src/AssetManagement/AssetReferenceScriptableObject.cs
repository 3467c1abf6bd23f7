/*
 * Addressable reference restricted to ScriptableObject assets of any subclass.
 */
using UnityEngine;

namespace BeastBreaker.AssetManagement {
    [System.Serializable]
    public class AssetReferenceScriptableObject : UnityEngine.AddressableAssets.AssetReferenceT<ScriptableObject> {
        public AssetReferenceScriptableObject(string guid) : base(guid) {
        }

    }
}
