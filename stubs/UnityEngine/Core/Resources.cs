// Stand-in for the Unity engine: Resources.Load, from the assets the start program or a test put under a path.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Puts an asset under a path (as a file under a Resources folder would be); null removes it.</summary>
        public static void Add(string path, Object asset)
        {
            if (asset == null) assets.Remove(path);
            else assets[path] = asset;
        }

        public static Object Load(string path) => assets.TryGetValue(path, out Object asset) && asset ? asset : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}
