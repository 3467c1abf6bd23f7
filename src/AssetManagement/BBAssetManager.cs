using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galnefen.AssetManagement;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

namespace BeastBreaker.AssetManagement
{
    /// <summary>
    /// The game's entry to its loaded assets: loads Addressables into a BBAssetGroup of the
    /// toolbox's GroupedAssetManager, so each group can be awaited and unloaded as a whole, e.g.
    /// when its scene is left.
    /// </summary>
    public class BBAssetManager
    {
        /// <summary>
        /// Thrown by the loads of this manager when an asset cannot be loaded.
        /// </summary>
        public class AssetLoadException : Exception
        {
            public AssetLoadException(string message, Exception innerException) : base(message, innerException)
            {
            }
        }

        private static BBAssetManager instance;
        public static BBAssetManager I => instance ??= new BBAssetManager();

        private GroupedAssetManager<BBAssetGroup> assets => BBToolbox.I.assetManager;

        public Task<T> Load<T>(AssetReference reference, BBAssetGroup assetGroup, string assetUsageNote = null) where T : Object
        {
            return Checked(() => assets.Load<T>(reference, assetGroup, assetUsageNote), reference?.RuntimeKey, assetUsageNote);
        }

        public Task<T> Load<T>(string address, BBAssetGroup assetGroup, string assetUsageNote = null) where T : Object
        {
            return Checked(() => assets.Load<T>(address, assetGroup, assetUsageNote), address, assetUsageNote);
        }

        /// <summary>
        /// Calls onLoaded with the asset once it has loaded. The asset's type comes from the
        /// reference.
        /// </summary>
        public async Task Load<T>(AssetReferenceT<T> reference, Action<T> onLoaded, BBAssetGroup assetGroup, string assetUsageNote = null) where T : Object
        {
            onLoaded(await Load<T>(reference, assetGroup, assetUsageNote));
        }

        /// <summary>
        /// Calls onLoaded with the asset once it has loaded, as the type onLoaded takes.
        /// </summary>
        public async Task Load<T>(AssetReference reference, Action<T> onLoaded, BBAssetGroup assetGroup, string assetUsageNote = null) where T : Object
        {
            onLoaded(await Load<T>(reference, assetGroup, assetUsageNote));
        }

        /// <summary>
        /// Adds the asset to the collection once it has loaded, so a list is in order of completion.
        /// </summary>
        public async Task LoadInto<T>(AssetReference reference, ICollection<T> list, BBAssetGroup assetGroup, string assetUsageNote = null) where T : Object
        {
            list.Add(await Load<T>(reference, assetGroup, assetUsageNote));
        }

        /// <summary>
        /// Releases every asset of the group and returns how many there were.
        /// </summary>
        public int Unload(BBAssetGroup assetGroup)
        {
            return assets.Unload(assetGroup);
        }

        /// <summary>
        /// Waits for every load started in the group and returns how many assets it holds.
        /// </summary>
        public Task<int> WaitUntilLoaded(BBAssetGroup assetGroup)
        {
            return assets.WaitUntilLoaded(assetGroup);
        }

        public string GetAssetStatusDebugString()
        {
            return assets.GetAssetStatusDebugString();
        }

        private static async Task<T> Checked<T>(Func<Task<T>> load, object key, string assetUsageNote)
        {
            try
            {
                return await load();
            }
            catch (Exception e)
            {
                throw new AssetLoadException($"Could not load {assetUsageNote ?? typeof(T).Name} at \"{key}\"", e);
            }
        }
    }
}
