/*
 * Pools crack visuals for a damaged entity. Each damage event that has an impact places a crack,
 * reusing a hidden one when the pool has any. Death hides every placed crack and returns it to the
 * pool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Records;
using JetBrains.Annotations;
using UnityEngine;

namespace BeastBreaker.Beasts
{
    public class TileCracks : MonoBehaviour
    {
        [SerializeField] private GameObject crackPrefab;

        private readonly Queue<GameObject> freeCracks = new Queue<GameObject>();
        private readonly List<GameObject>  usedCracks = new List<GameObject>();

        private Entity entity;
        /// <summary>
        /// The prefab's own scale, captured in Start. OnDamaged divides it by this object's scale
        /// so the parented crack keeps the prefab's size.
        /// </summary>
        private Vector3 baseScale;
     
        private void Start()
        {
            entity = GetComponent<Entity>();
            // Subscribing happens before the prefab check, so OnDestroy can always unsubscribe.
            // Without a prefab, OnDamaged returns early.
            entity.onDamaged += OnDamaged;
            entity.onDie     += OnDie;
            if (crackPrefab == null)
            {
                Debug.LogWarning("Missing crack prefab!", gameObject);
                return;
            }

            baseScale = crackPrefab.transform.localScale;
        }

        private void OnDestroy()
        {
            entity.onDamaged -= OnDamaged;
            entity.onDie     -= OnDie;
        }
        
        /// <summary>
        /// Contains no await, so it completes synchronously. The cracks are deactivated, not
        /// destroyed, so later damage can reuse them.
        /// </summary>
        private async Task OnDie([NotNull] DeathRecord record)
        {
            foreach (var x in usedCracks)
            {
                x.SetActive(false);
                freeCracks.Enqueue(x);
            }
            usedCracks.Clear();
        }

        private async Task OnDamaged([NotNull] DamageRecord record)
        {
            if (record?.impact == null || crackPrefab == null)
            {
                return;
            }

            // Both new and reused cracks are placed at the impact, 50 units back along the normal.
            var crack = freeCracks.Count > 0 ? freeCracks.Dequeue() : Instantiate(crackPrefab, record.impact.pos - record.impact.normalDir * 50, Quaternion.identity, transform);
            // Needed for reused cracks, which still sit where they were last placed. New cracks
            // were already created here with this transform as parent.
            crack.transform.position = record.impact.pos - record.impact.normalDir * 50;
            var scale = transform.localScale;
            
            // Dividing by this transform's local scale cancels it. For example, a base scale of 1
            // under a local scale of 2 gives 0.5. Scales of ancestors above this transform are not
            // compensated.
            crack.transform.localScale = new Vector3(baseScale.x / scale.x, baseScale.y / scale.y, baseScale.z / scale.z);
            crack.SetActive(true);
            
            usedCracks.Add(crack);
        }
    }
}
