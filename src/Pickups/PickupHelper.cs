/*
 * Spawns pickup prefabs at an origin and tweens each one out to a scattered position. The position
 * is a random direction times a distance drawn from scatterDistance, clamped inside the arena
 * bounds, and each pickup gets a random z rotation drawn from angleRandomize. The IntRange
 * overload picks a count and passes it to the int overload, which spawns the pickups one at a
 * time.
 */
using System;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Pickups
{
    public abstract class PickupHelper
    {
        public static Pickup SpawnPickup(GameObject prefab, Vector2 originPos, FloatRange angleRandomize, FloatRange scatterDistance)
        {
            if (prefab == null)
            {
                throw new Exception("PickupDropper cannot spawn null prefab");
            }

            var scatterVector = UnityEngine.Random.insideUnitCircle.normalized;
            // The direction is normalized, so before clamping each pickup lands exactly at the
            // drawn distance rather than anywhere inside it.
            var pickupPos     = originPos + scatterVector * scatterDistance.Range();
            var rotation      = angleRandomize.Range();
            var arenaBounds = FightManager.I.arena.bounds;
            
            pickupPos.x = Mathf.Clamp(pickupPos.x, arenaBounds.min.x, arenaBounds.max.x);
            pickupPos.y = Mathf.Clamp(pickupPos.y, arenaBounds.min.y, arenaBounds.max.y);
            var pickup  = UnityEngine.Object.Instantiate(prefab, originPos, Quaternion.Euler(0, 0, rotation))
                .GetComponent<Pickup>();

            pickup.MoveTo(pickupPos);
            return pickup;
        }

        public static void SpawnPickups(GameObject prefab, Vector2 originPos, IntRange amount, FloatRange angleRandomize,
                                        FloatRange scatterDistance)
        {
            // Integer Random.Range excludes its upper bound, so the +1 makes max inclusive: a
            // range of 2 to 4 gives 2, 3 or 4.
            SpawnPickups(prefab, originPos, UnityEngine.Random.Range(amount.min, amount.max + 1), angleRandomize, scatterDistance);
        }

        public static void SpawnPickups(GameObject prefab, Vector2 originPos, int amount, FloatRange angleRandomize, FloatRange scatterDistance)
        {
            if (prefab == null)
            {
                throw new Exception("PickupDropper cannot spawn null prefab");
            }

            for (var i = 0; i < amount; i++)
            {
                SpawnPickup(prefab, originPos, angleRandomize, scatterDistance);
            }
        }
    }
}
