/*
 * On Awake, loads one Addressable prefab through the asset manager under an inspector-named group
 * and spawns it as a child.
 */
using System;
using BeastBreaker.AssetManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker
{
    public class PrefabInstantiater : MonoBehaviour
    {
        [SerializeField]
        private AssetReferenceGameObject prefab = default;

        [SerializeField]
        private string assetGroup = default;

        [SerializeField]
        private string assetType = default;

        private async void Awake()
        {
            // assetGroup must match a BBAssetGroup name, or Awake throws before any load starts.
            if (!Enum.TryParse(assetGroup, out BBAssetGroup group))
            {
                throw new Exception(
                    $"Prefab instantiater was set up with asset group \"{assetGroup}\" which is not a valid group");
            }
            
            // A null, empty or whitespace assetType falls back to a fixed description string.
            var loadedPrefab = await BBAssetManager.I.Load<GameObject>(prefab, group, assetType == null || assetType.Trim().Length == 0 ? "asset instantiated with PrefabInstantiater" : assetType);
            // Unity's overloaded null check skips spawning if this component was destroyed during
            // the await.
            if (this != null)
            {
                Instantiate(loadedPrefab, transform, false);
            }
        }
    }
}
