/*
 * When the modified part dies, it spawns a number of spark pickups from the fight manager's prefab
 * at the tile center, scattered by a random angle offset and distance, then removes itself from
 * the part. The overlay is drawn in every case, but redirect entities never subscribe to death.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Pickups;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.TileModifiers
{
  public class SparkDropModifier : TileModifier
  {
    [SerializeField] private MeshGenerator meshGenerator;
    private static readonly FloatRange angleRandomize = new FloatRange(-10, 10);
    private static readonly FloatRange scatterDistance = new FloatRange(200, 1000);

    public IntRange dropAmount = new IntRange(2, 3);
 
    protected override void StartEvents()
    {
      // The serialized mesh generator is replaced by this object's own component before the
      // overlay is drawn.
      meshGenerator = GetComponent<MeshGenerator>();
      
      // create a tinted overlay
      CreateOverlay(meshGenerator);

      if (isRedirectEntity)
        return;
      
      // start watching for death
      beastPart.entity.onDie += OnDied;
    }

    protected override void StopEvents()
    {
      if (beastPart == null || isRedirectEntity) return;

      // stop listening for death
      beastPart.entity.onDie -= OnDied;
    }

    // when part dies, remove ourselves
    private async Task OnDied(DeathRecord record)
    {
      var tile = beastPart.tile.GetComponent<TileShape>();

      // dropAmount defaults to a 2 to 3 range, and Pick chooses the spawn count from it.
      var dropcount = dropAmount.Pick();

      for (int i = 0; i < dropcount; i++)
      {
        var sparkPickup = PickupHelper.SpawnPickup(
                VoSingleton<FightManager>.I.sparkPrefab, 
                tile.GetCenter(), 
                angleRandomize, 
                scatterDistance) as SparkPickup;
        
        sparkPickup.OnJustSpawned();
      }

      beastPart.RemoveTileModifier(this);
    }
  }
}
