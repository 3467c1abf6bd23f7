using System.Collections.Generic;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Pickups
{
    /// <summary>
    /// Drops one MotePickup per entry in motesToDrop when its entity dies.
    /// </summary>
    public class MoteDropper : PickupDropper
    {
        // This tile, when destroyed, will have a chance to drop this pickup
        public float dropWeight = 1f;

        public List<Mote> motesToDrop { get; private set; }

        bool shouldDropMotes;

        /// <summary>
        /// The pickup gets a random rotation of 0 to 360 degrees and lands 200 to 1000 units from
        /// the shape's center.
        /// </summary>
        static readonly FloatRange angleRandomize = new FloatRange(0, 360);
        static readonly FloatRange scatterDistance = new FloatRange(200, 1000);

        protected override void Awake()
        {
            base.Awake();

            motesToDrop = new List<Mote>();
            shouldDropMotes = true;
        }

        /// <summary>
        /// At the start of battle, this script receives moteDropCount drops and applies them to this object
        /// </summary>
        /// <param name="mote"></param>
        public void AddMoteDrop(Mote mote)
        {
            motesToDrop.Add(mote);
        }

        /// <summary>
        /// Once called, nothing drops on death, even if motes were already assigned.
        /// </summary>
        public void PreventMotesFromDropping()
        {
            shouldDropMotes = false;
        }

        protected override void SpawnPickupsOnDeath()
        {
            if (shouldDropMotes)
            {
                // Needs a TileShape on the same object, or the center lookup fails.
                TileShape tileShape = GetComponent<TileShape>(); // We want to spawn in the center of the shape rather than at a corner or some midpoint

                foreach (var mote in motesToDrop)
                {
                    MotePickup pickup = SpawnPickup(FightManager.I.motePrefabs[mote], tileShape.GetCenter(), angleRandomize, scatterDistance) as MotePickup;
                    pickup.OnJustSpawned(); // We want to spawn them in and then have a cool delayed animation for the player
                }

            }
        }
    }
}
