/*
 * Bonus tile that, once resolved, stamps a label and spawns a spark pickup from the tile's center,
 * scattered by random angle and distance, then reports the trigger.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Pickups;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.TileModifiers
{
    public class BonusMoteModifier : BaseBonusModifier
    {
        /// <summary>
        /// Angle and distance ranges handed to SpawnPickup for scattering the spark.
        /// </summary>
        static readonly FloatRange angleRandomize = new(0, 360);
        static readonly FloatRange scatterDistance = new(200, 1000);
        
        protected override async Task OnDamaged(DamageRecord record)
        {
            if (isResolved) return;
            await base.OnDamaged(record);

            BBToolbox.I.stamps.Stamp(
                "+Mote!",
                Color.white,
                transform.position,
                BBToolbox.I.visualSettings.genericStamp,
                bounds: FightManager.I.arena.bounds
            );

            var tileShape = beastPart.tile.GetComponent<TileShape>();
            var spark = PickupHelper.SpawnPickup(
                FightManager.I.sparkPrefab,
                tileShape.GetCenter(),
                angleRandomize,
                scatterDistance
                ) as SparkPickup;

            // Called right after spawning and before the trigger is reported.
            spark.OnJustSpawned();
            
            await RegisterTrigger(record);
        }
    }
}
