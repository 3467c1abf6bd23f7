/*
 * Defines a dialogue speaker as an addressable asset with a display name, a prefab and a height
 * that defaults to 1.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Dialogue/Actor")]
    public class DialogueActorData : AddressableScriptableObject
    {
        public string displayName;
        public AssetReferenceGameObject actorPrefab;
        public float height = 1.0f;
    }
}
