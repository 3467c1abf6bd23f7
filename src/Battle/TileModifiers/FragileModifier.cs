/*
 * Marks a beast part with a tinted overlay and removes the modifier when the part dies. Redirect
 * entities get only the overlay and no death listener.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
  public class FragileModifier : TileModifier
  {
    [SerializeField] private Material material;

    [SerializeField] private MeshGenerator meshGenerator;

    protected override void StartEvents()
    {
      // create a tinted Fragile overlay
      CreateOverlay(meshGenerator);

      if (isRedirectEntity)
        return;

      // start watching for death
      beastPart.entity.onDie += OnDied;

    }

    protected override void StopEvents()
    {
      // The redirect check mirrors StartEvents, so the material reset and unsubscription run only
      // for parts that StartEvents hooked.
      if (beastPart == null || isRedirectEntity)
        return;

      // restore material
      beastPart.tile.ResetMaterial();

      // stop listening for death
      beastPart.entity.onDie -= OnDied;
    }


    protected async Task OnDied(DeathRecord record)
    { 
      beastPart.RemoveTileModifier(this);
    }
  }
}
