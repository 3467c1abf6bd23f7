/*
 * Reuses instances of one prefab by toggling them active instead of creating and destroying them.
 * Inactive instances wait in a queue and active ones are tracked in a set. Spawn takes from the
 * queue or instantiates, while Despawn and DespawnAll move objects back. Setup runs in Awake, or
 * lazily on the first Spawn or Despawn, and prewarms capacity instances under this transform. A
 * Fixed pool refuses to spawn past capacity; other pool types instantiate on demand.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    public class ObjectPool : MonoBehaviour
    {
        [SerializeField]
        private ObjectPoolType poolType;
        [SerializeField]
        private GameObject prefab;
        [SerializeField]
        private int capacity;
        [SerializeField]
        private bool isSceneObject = true;

        private Queue<GameObject> inactiveObjects;
        private HashSet<GameObject> activeObjects; // Using a hash set instead of a custom doubly-linked list because of built in count and better search complexity
        private bool isInitialized = false;

        private void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Guards against running setup twice, which would replace the queue and set and lose
            // track of existing instances.
            if (isInitialized)
            {
                return;
            }

            isInitialized = true;

            inactiveObjects = new Queue<GameObject>(capacity);
            activeObjects = new HashSet<GameObject>(capacity);

            if (isSceneObject)
            {
                // The template lives in the scene, so it is hidden here, and clones made from it
                // afterwards start inactive as well.
                prefab.SetActive(false);
            }

            if (capacity > 0)
            {
                // The queue is empty at this point, so exactly capacity instances are created, for
                // example 5 when capacity is 5.
                for (int i = inactiveObjects.Count; i < capacity; ++i)
                {
                    GameObject obj = InternalInstantiate();
                    obj.SetActive(false);
                    inactiveObjects.Enqueue(obj);
                }
            }
        }

        public T Spawn<T>()
        {
            return Spawn().GetComponent<T>();
        }

        public GameObject Spawn()
        {
            if (!isInitialized)
            {
                Initialize();
            }

            // Counts active objects plus the new one; with capacity 3 and 3 active,
            // Spawn returns null.
            if (poolType == ObjectPoolType.Fixed && (activeObjects.Count + 1) > capacity)
            {
                Debug.LogError("Tried to spawn object but pool is already at capacity!", gameObject);
                return null;
            }

            // An object is instantiated only when the queue is empty, which for a Fixed pool
            // happens only if capacity instances were never prewarmed.
            GameObject obj = inactiveObjects.Count > 0 ? inactiveObjects.Dequeue() : InternalInstantiate();

            // Places the object at a sibling index equal to the number already active, so the
            // third active object goes to index 2.
            obj.transform.SetSiblingIndex(activeObjects.Count);
            obj.SetActive(true);
            activeObjects.Add(obj);

            return obj;
        }

        public void Despawn(MonoBehaviour monoBehaviour)
        {
            Despawn(monoBehaviour.gameObject);
        }

        public void Despawn(GameObject obj)
        {
            if(!isInitialized)
                Initialize();
            obj.SetActive(false);
            inactiveObjects.Enqueue(obj);
            activeObjects.Remove(obj);
        }

        public void DespawnAll()
        {
            if (!isInitialized)
                Initialize();

            foreach (var obj in activeObjects)
            {
                obj.SetActive(false);
                inactiveObjects.Enqueue(obj);
            }

            activeObjects.Clear();
        }

        /// <summary>
        /// This is a lazy iterator: nothing is despawned until the result is enumerated, and
        /// activeObjects is cleared only after enumeration finishes.
        /// </summary>
        public IEnumerable<T> DespawnAll<T> ()
        {
            if (!isInitialized)
                Initialize();

            foreach (var obj in activeObjects)
            {
                obj.SetActive(false);
                inactiveObjects.Enqueue(obj);
                yield return obj.GetComponent<T>();
            }

            activeObjects.Clear();
        }

        private GameObject InternalInstantiate()
        {
            var obj = Instantiate(prefab, transform, false);
            return obj;
        }
    }
}
