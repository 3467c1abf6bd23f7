// Stand-in for Addressables (UnityEngine.AddressableAssets): loads from a catalogue of keys (addresses, GUIDs, labels) that the start or a test fills; loads finish on the next frame, a missing key fails as Addressables does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    /// <summary>The stand-in for the built catalogue: which assets and scenes each key finds.</summary>
    public static class AddressablesCatalog
    {
        internal static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>Makes asset loadable by its address and by each further key (its labels, its GUID).</summary>
        public static void Register(string address, Object asset, params string[] labels)
        {
            foreach (string key in labels.Prepend(address))
            {
                if (!assets.TryGetValue(key, out List<Object> list)) assets.Add(key, list = new List<Object>());
                if (!list.Contains(asset)) list.Add(asset);
            }
        }

        /// <summary>Makes a scene loadable by its address; populate creates its objects while it loads.
        /// The scene is named after the last part of the address ("Scenes/Battle" gives "Battle").</summary>
        public static void RegisterScene(string address, Action populate) => scenes[address] = populate;

        public static void Clear()
        {
            assets.Clear();
            scenes.Clear();
        }

        internal static List<T> Find<T>(object key) =>
            key != null && assets.TryGetValue(key.ToString(), out List<Object> list) ? list.OfType<T>().ToList() : new List<T>();
    }

    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type) : base($"Nothing in the catalogue under {key} as {type}") { }
    }

    public static class Addressables
    {
        static readonly HashSet<GameObject> instances = new HashSet<GameObject>();

        public static ResourceManager ResourceManager { get; } = new ResourceManager();

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) => AsyncOperation<TObject>.NextFrame(op =>
        {
            List<TObject> found = AddressablesCatalog.Find<TObject>(key);
            if (found.Count > 0) op.Succeed(found[0]);
            else Fail(op, key);
        });

        /// <summary>Every asset of type TObject under key (a label or address); src/ passes no callback.</summary>
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback) => AsyncOperation<IList<TObject>>.NextFrame(op =>
        {
            List<TObject> found = AddressablesCatalog.Find<TObject>(key);
            if (found.Count == 0)
            {
                Fail(op, key);
                return;
            }
            op.Succeed(found);
        });

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false)
            => Instantiate(key, prefab => Object.Instantiate(prefab, parent, instantiateInWorldSpace));

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null)
            => Instantiate(key, prefab => Object.Instantiate(prefab, position, rotation, parent));

        static AsyncOperationHandle<GameObject> Instantiate(object key, Func<GameObject, GameObject> instantiate) => AsyncOperation<GameObject>.NextFrame(op =>
        {
            GameObject prefab = AddressablesCatalog.Find<GameObject>(key).FirstOrDefault();
            if (prefab == null)
            {
                Fail(op, key);
                return;
            }
            GameObject instance = instantiate(prefab);
            instances.RemoveWhere(i => i == null);
            instances.Add(instance);
            op.Succeed(instance);
        });

        /// <summary>Destroys an object made by InstantiateAsync; false (and nothing done) for any other object.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null || !instances.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }

        /// <summary>Loaded assets stay loaded here: nothing is unloaded.</summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { }

        /// <summary>Loads the scene registered under key through SceneManager: Single replaces the loaded scenes, Additive adds to them.</summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode) => AsyncOperation<SceneInstance>.NextFrame(op =>
        {
            if (key == null || !AddressablesCatalog.scenes.TryGetValue(key.ToString(), out Action populate))
            {
                Fail(op, key);
                return;
            }
            Scene scene = SceneManager.OpenScene(Path.GetFileNameWithoutExtension(key.ToString()), loadMode, populate);
            op.Succeed(new SceneInstance { Scene = scene });
        });

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene) => AsyncOperation<SceneInstance>.NextFrame(op =>
        {
            if (SceneManager.UnloadScene(scene.Scene)) op.Succeed(scene);
            else op.Fail(new InvalidOperationException($"Scene {scene.Scene.name} is not loaded and cannot be unloaded."));
        });

        static void Fail<TObject>(AsyncOperation<TObject> op, object key)
        {
            var exception = new InvalidKeyException(key, typeof(TObject));
            Debug.LogException(exception);
            op.Fail(exception);
        }
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";

        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }

        public virtual object RuntimeKey => m_AssetGUID ?? "";

        /// <summary>As Addressables: the key is valid when it has the form of a GUID.</summary>
        public virtual bool RuntimeKeyIsValid() => Guid.TryParse(RuntimeKey.ToString(), out _);

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() => Addressables.LoadAssetAsync<TObject>(RuntimeKey);

        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null)
            => Addressables.InstantiateAsync(RuntimeKey, position, rotation, parent);

        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false)
            => Addressables.InstantiateAsync(RuntimeKey, parent, instantiateInWorldSpace);

        /// <summary>Whether the editor may assign this object or asset path to the reference.</summary>
        public virtual bool ValidateAsset(Object obj) => true;
        public virtual bool ValidateAsset(string path) => true;
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }

        public override bool ValidateAsset(Object obj) => obj is TObject;
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid) { }
    }

    [Serializable]
    public class AssetReferenceSprite : AssetReferenceT<Sprite>
    {
        public AssetReferenceSprite(string guid) : base(guid) { }
    }
}
