/*
 * A pickup dropper that spawns a random count of one prefab around its own position on death.
 */
using Galnefen;
using UnityEngine;

namespace BeastBreaker.Pickups
{
    public class SinglePrefabPickupDropper : PickupDropper
    {
        public GameObject prefab;
        /// <summary>
        /// Both bounds are inclusive: (1, 1) always drops exactly one.
        /// </summary>
        public IntRange amount = new IntRange(1, 1);
        public FloatRange angleRandomize = new FloatRange(0, 360);
        public FloatRange scatterDistance = new FloatRange(100, 200);

        protected override void SpawnPickupsOnDeath()
        {
            SpawnPickups(prefab, transform.position, amount, angleRandomize, scatterDistance);
        }
    }
}
