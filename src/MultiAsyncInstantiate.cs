/*
 * Starts Addressables instantiation of several prefab references at once and lets a caller await
 * them all together, getting the instances back as one sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker
{
    public readonly struct MultiAsyncInstantiate
    {
        private readonly List<Task<GameObject>> tasks;
        /// <summary>
        /// Every InstantiateAsync call starts here, so instantiation begins when the struct is
        /// built, before InstantiateAll is awaited.
        /// </summary>
        public MultiAsyncInstantiate(IEnumerable<AssetReferenceGameObject> assetReferenceGameObjects)
        {
            tasks = new List<Task<GameObject>>();
            foreach (var assetReferenceGameObject in assetReferenceGameObjects)
            {
                tasks.Add(assetReferenceGameObject.InstantiateAsync().Task);
            }
        }

        public async Task<IEnumerable<GameObject>> InstantiateAll()
        {            
            await Task.WhenAll(tasks);
            // Select walks the task list, so results follow the order the references were given,
            // not completion order.
            return tasks.Select(x => x.Result);
        }
    }
}
