using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

namespace Galnefen.AssetManagement
{
    /// <summary>
    /// Loads assets from the Addressables catalogue into named groups, so everything a part of the
    /// game loaded (a battle, a dialogue) is released together with Unload(group). An asset loaded
    /// again in the same group is not loaded twice. Assets loaded without a group stay loaded.
    /// </summary>
    public class GroupedAssetManager
    {
        class LoadedAsset
        {
            public string address;
            public Type type;
            public Task<Object> task;
            public Action release;
        }

        const string ungrouped = "Ungrouped";

        readonly Dictionary<object, List<LoadedAsset>> groups = new Dictionary<object, List<LoadedAsset>>();

        public Task<T> Load<T>(string address, Enum group = null, string description = null) where T : Object
        {
            return LoadKey<T>(address, address, group, description);
        }

        public Task<T> Load<T>(AssetReference reference, Enum group, string description) where T : Object
        {
            return LoadKey<T>(reference.RuntimeKey, reference.RuntimeKey?.ToString(), group, description);
        }

        async Task<T> LoadKey<T>(object key, string address, Enum group, string description) where T : Object
        {
            var groupKey = (object)group ?? ungrouped;
            if (!groups.TryGetValue(groupKey, out var assets))
                groups[groupKey] = assets = new List<LoadedAsset>();

            var loaded = assets.FirstOrDefault(a => a.address == address && a.type == typeof(T));
            if (loaded == null)
            {
                var handle = Addressables.LoadAssetAsync<T>(key);
                loaded = new LoadedAsset
                {
                    address = address,
                    type = typeof(T),
                    task = AsObject(handle.Task),
                    release = () => Addressables.Release(handle),
                };
                assets.Add(loaded);
            }

            var asset = await loaded.task;
            if (asset == null)
                throw new Exception($"Could not load {description ?? typeof(T).Name} at address \"{address}\" in group {groupKey}");
            return (T)asset;
        }

        static async Task<Object> AsObject<T>(Task<T> task) where T : Object => await task;

        /// <summary>
        /// Releases every asset loaded in the group and returns how many there were.
        /// </summary>
        public int Unload(Enum group)
        {
            var groupKey = (object)group ?? ungrouped;
            if (!groups.Remove(groupKey, out var assets))
                return 0;

            foreach (var asset in assets)
                asset.release();
            return assets.Count;
        }

        /// <summary>
        /// Waits for every load started in the group and returns how many assets it holds.
        /// </summary>
        public async Task<int> WaitUntilLoaded(Enum group)
        {
            if (!groups.TryGetValue((object)group ?? ungrouped, out var assets))
                return 0;

            await Task.WhenAll(assets.Select(a => a.task).ToList());
            return assets.Count;
        }

        /// <summary>
        /// One line per group with its asset count, then one line per asset with its state.
        /// </summary>
        public string GetAssetStatusDebugString()
        {
            var text = new StringBuilder($"{groups.Values.Sum(a => a.Count)} assets in {groups.Count} groups");
            foreach (var group in groups)
            {
                text.Append($"\n{group.Key}: {group.Value.Count}");
                foreach (var asset in group.Value)
                {
                    var state = !asset.task.IsCompleted ? "loading" : asset.task.IsCompletedSuccessfully && asset.task.Result != null ? "loaded" : "failed";
                    text.Append($"\n  {asset.type.Name} \"{asset.address}\" {state}");
                }
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// A GroupedAssetManager whose groups are values of the game's group enum TGroup.
    /// </summary>
    public class GroupedAssetManager<TGroup> : GroupedAssetManager where TGroup : struct, Enum
    {
        public Task<T> Load<T>(string address, TGroup group, string description = null) where T : Object
        {
            return base.Load<T>(address, group, description);
        }

        public Task<T> Load<T>(AssetReference reference, TGroup group, string description = null) where T : Object
        {
            return base.Load<T>(reference, group, description);
        }

        /// <summary>
        /// Calls onLoaded with the asset once it has loaded.
        /// </summary>
        public async Task Load<T>(AssetReference reference, TGroup group, Action<T> onLoaded) where T : Object
        {
            onLoaded(await Load<T>(reference, group));
        }

        public int Unload(TGroup group)
        {
            return base.Unload(group);
        }

        public Task<int> WaitUntilLoaded(TGroup group)
        {
            return base.WaitUntilLoaded(group);
        }
    }
}
