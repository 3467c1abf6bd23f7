// Stand-in for the Unity engine: scenes (Scene, SceneManager, LoadSceneMode); a scene here is a named list of root GameObjects built by code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        internal readonly string name;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal bool isLoaded = true, isLoading;
        internal SceneData(string name) { this.name = name; }
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
        public bool isLoaded => data != null && data.isLoaded;
        public GameObject[] GetRootGameObjects() => data?.roots.ToArray() ?? new GameObject[0];
    }

    public static class SceneManager
    {
        static readonly List<SceneData> loaded = new List<SceneData>();
        static SceneData active, loading;
        internal static SceneData dontDestroyOnLoadScene = new SceneData("DontDestroyOnLoad");

        public static int sceneCount => loaded.Count;
        public static Scene GetActiveScene() => new Scene(ActiveScene());
        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.data == dontDestroyOnLoadScene) return false;
            active = scene.data;
            return true;
        }

        static SceneData ActiveScene()
        {
            if (active == null) loaded.Add(active = new SceneData("Untitled"));
            return active;
        }

        /// <summary>Where a new GameObject goes: none for prefab assets, else the scene being loaded, else the active one.</summary>
        internal static SceneData SceneForNewObjects() => PlayerLoopRunner.buildingPrefabs ? null : loading ?? ActiveScene();

        internal static IEnumerable<GameObject> AllRootObjects() =>
            loaded.Where(s => !s.isLoading).Append(dontDestroyOnLoadScene).SelectMany(s => s.roots).ToArray();

        /// <summary>
        /// Loads a scene made by code, as a scene load does: with Single every loaded scene is unloaded first (its
        /// objects destroyed, DontDestroyOnLoad ones kept) and the new scene becomes the active one. The objects that
        /// populate creates go into the new scene and get Awake/OnEnable together once it has run.
        /// </summary>
        public static Scene OpenScene(string sceneName, LoadSceneMode mode, Action populate = null)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in loaded.ToArray()) UnloadScene(new Scene(old));
            var scene = new SceneData(sceneName) { isLoading = true };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single) active = scene;
            SceneData outer = loading;
            loading = scene;
            try { populate?.Invoke(); }
            finally
            {
                loading = outer;
                scene.isLoading = false;
            }
            foreach (GameObject root in scene.roots.ToArray())
                if (root.activeSelf) PlayerLoopRunner.ActivateHierarchy(root);
            return new Scene(scene);
        }

        /// <summary>Destroys the scene's objects (OnDisable, OnDestroy) and removes it from the loaded scenes.</summary>
        public static bool UnloadScene(Scene scene)
        {
            SceneData data = scene.data;
            if (data == null || !loaded.Contains(data)) return false;
            foreach (GameObject root in data.roots.ToArray()) Object.DestroyNow(root);
            data.isLoaded = false;
            loaded.Remove(data);
            if (active == data) active = loaded.FirstOrDefault();
            return true;
        }

        internal static void Reset()
        {
            loaded.Clear();
            active = loading = null;
            dontDestroyOnLoadScene = new SceneData("DontDestroyOnLoad");
        }
    }
}
