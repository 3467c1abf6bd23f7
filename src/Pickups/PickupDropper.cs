/*
 * A base component that spawns pickups when the Entity on the same object dies. Subclasses decide
 * what to spawn in SpawnPickupsOnDeath. The static helpers place each pickup at the origin and
 * move it to a random point on a ring around that origin.
 */
using System;
using BeastBreaker.Pickups;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Pickups
{
    /// <summary>
    /// Watches the entity, checking for when it dies in order to spawn pickups on death
    /// </summary>
    public abstract class PickupDropper : MonoBehaviour
    {
        /// <summary>
        /// Assumes an Entity on the same GameObject; without one, Awake throws when subscribing.
        /// </summary>
        Entity entity;

        protected abstract void SpawnPickupsOnDeath();

        protected virtual void Awake()
        {
            entity = GetComponent<Entity>();
            // Subscribing in Awake means the drop fires even if the object dies before Start runs.
            entity.onDie += OnEntityDie;
        }

        void OnDestroy()
        {
            // Removes the death handler so a destroyed dropper is no longer referenced by the
            // entity.
            entity.onDie -= OnEntityDie;
        }

        void OnEntityDie(DeathRecord record)
        {
            SpawnPickupsOnDeath();
        }

        public static Pickup SpawnPickup(GameObject prefab, Vector2 originPos, FloatRange angleRandomize, FloatRange scatterDistance)
        {
            if (prefab == null)
            {
                throw new Exception("PickupDropper cannot spawn null prefab");
            }

            // A random unit direction. The scatter distance then sets how far along that direction
            // the pickup lands.
            Vector2 dir = UnityEngine.Random.insideUnitCircle.normalized;
            // For example, with a range of 200 to 1000 and a sampled distance of 600, the target
            // is 600 units from the origin in that direction.
            Vector2 pos = originPos + (dir * scatterDistance.Range());
            float angle = angleRandomize.Range();

            // The pickup is created at the origin and then sent to pos, so it travels outward
            // rather than appearing in place.
            GameObject obj = UnityEngine.Object.Instantiate(prefab, originPos, Quaternion.Euler(0, 0, angle));
            Pickup pickup = obj.GetComponent<Pickup>();
            pickup.MoveTo(pos);

            return pickup;
        }

        public static void SpawnPickups(GameObject prefab, Vector2 originPos, IntRange amount, FloatRange angleRandomize, FloatRange scatterDistance)
        {
            // The default amount of (1, 1) becomes Range(1, 2), which always returns 1.
            SpawnPickups(prefab, originPos, UnityEngine.Random.Range(amount.min, amount.max + 1), angleRandomize, scatterDistance); // Add 1 because Random.Range is exclusive for ints
        }

        public static void SpawnPickups(GameObject prefab, Vector2 originPos, int amount, FloatRange angleRandomize, FloatRange scatterDistance)
        {
            if (prefab == null)
            {
                throw new Exception("PickupDropper cannot spawn null prefab");
            }

            // A zero or negative amount spawns nothing. Each pickup gets its own random direction,
            // distance and angle.
            for (int i = 0; i < amount; ++i)
            {
                SpawnPickup(prefab, originPos, angleRandomize, scatterDistance);
            }
        }
    }
}
