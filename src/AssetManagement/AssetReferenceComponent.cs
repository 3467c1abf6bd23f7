/*
 * Extends an addressable reference to a prefab GameObject so that loading or instantiating it
 * gives back a component of type T instead of the GameObject. Each public load path starts the
 * base GameObject operation and chains GameObjectReady onto it. GameObjectReady calls
 * GetComponent<T> on the finished object and wraps the component in an already completed handle.
 * ReleaseInstance undoes an instantiation by releasing the component's GameObject instance and
 * then the chained handle. Editor validation by object accepts only GameObjects that carry a T.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace BeastBreaker.AssetManagement {

    /// <summary>
    /// This is an AssetReference for a generic Component that lives on a GameObject. It can do all things
    /// that a normal AssetReference could do, but handles the GetComponent when loading 
    /// </summary>
    public class AssetReferenceComponent<T> : AssetReference {

        public AssetReferenceComponent(string guid) : base(guid) {
        }

        public AsyncOperationHandle<T> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null) {
            AsyncOperationHandle<GameObject> instantiateOp = base.InstantiateAsync(position, rotation, parent);
            return Addressables.ResourceManager.CreateChainOperation<T, GameObject>(instantiateOp, GameObjectReady);
        }

        public AsyncOperationHandle<T> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false) {
            AsyncOperationHandle<GameObject> instantiateOp = base.InstantiateAsync(parent, instantiateInWorldSpace);
            return Addressables.ResourceManager.CreateChainOperation<T, GameObject>(instantiateOp, GameObjectReady);
        }

        public AsyncOperationHandle<T> LoadAssetAsync() {
            AsyncOperationHandle<GameObject> loadAssetOp = base.LoadAssetAsync<GameObject>();
            return Addressables.ResourceManager.CreateChainOperation<T, GameObject>(loadAssetOp, GameObjectReady);
        }

        /// <summary>
        /// Runs after the inner GameObject operation; if no T is attached, GetComponent yields null
        /// and the chained handle still completes with that null result.
        /// </summary>
        AsyncOperationHandle<T> GameObjectReady(AsyncOperationHandle<GameObject> arg) {
            var comp = arg.Result.GetComponent<T>();
            return Addressables.ResourceManager.CreateCompletedOperation<T>(comp, string.Empty);
        }

        public override bool ValidateAsset(Object obj) {
            var go = obj as GameObject;
            return go != null && go.GetComponent<T>() != null;
        }

        public override bool ValidateAsset(string path) {
            return false;
        }

        public void ReleaseInstance(AsyncOperationHandle<T> op) {
            // Result is read before the handle is released, because it is the only route to the
            // GameObject instance.
            var comp = op.Result as Component;
            if(comp != null) {
                Addressables.ReleaseInstance(comp.gameObject);
            }
            Addressables.Release(op);
        }
    }
}
