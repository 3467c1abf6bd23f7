/*
 * On Awake, picks one background reference at random, loads it through the asset manager into the
 * Battle group, and instantiates the result as a child of this object.
 */
using BeastBreaker.AssetManagement;
using UnityEngine;
using Galnefen.VFX;
using Object = UnityEngine.Object;

namespace BeastBreaker.Arenas.Background
{
    public class ArenaBackgroundSpawner : MonoBehaviour
    {
        public UnityEngine.AddressableAssets.AssetReferenceGameObject[] backgrounds;
        
        private async void Awake()
        {
            var randomAsset = Galnefen.VoHelp.PickRandomFromArray(backgrounds);
            var asset = await BBAssetManager.I.Load<GameObject>(randomAsset, BBAssetGroup.Battle, "arena background");
            Instantiate(asset, transform);
        }
    }
}
