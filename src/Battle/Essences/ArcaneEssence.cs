/*
 * When the area of effect overlaps entities, each one holding both a GlyphTile and a BeastScale is
 * killed and marked with particles, camera shake and a "Dispelled!" stamp. After a short pause its
 * glyph tile is destroyed. Entities are handled one at a time, so each pause delays the next.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Pickups;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Galnefen.FX;

namespace BeastBreaker.Battle.Essences
{
  public class ArcaneEssence : Essence
  {
    [SerializeField] private GameObject particlesPrefab;
    [SerializeField] private float hitPause = 0.1f;
    [SerializeField] private Galnefen.FX.ShakeDefinition shake;

    protected override async Task OnAoeOverlap(List<Entity> hitEntities)
    {
      foreach (var entity in hitEntities)
      {
        // if the entity hit has a GlyphTile on it
        if (entity.TryGetComponent(out GlyphTile tile))
        {
          // and it is a Scale
          if (entity.GetComponent<BeastScale>() != null)
          {
            // dispel the modifier
            await entity.Die(null, false);

            // Particles sit at the tile's center when the entity has a Tile, and otherwise at its
            // transform position.
            var glinParticle = Instantiate(particlesPrefab, entity.GetComponent<Tile>() != null ? (Vector3)entity.GetComponent<Tile>().GetCenter() : entity.transform.position, Quaternion.identity);
            
            glinParticle.GetComponent<ParticleSystem>().Play();
            
            VoSingleton<WorldCamera>.I.shaker.Shake(shake, 1f);

            BBToolbox.I.stamps.Stamp(
              "Dispelled!",
              Color.magenta,
              glinParticle.transform.position,
              BBToolbox.I.visualSettings.genericStamp,
              bounds: VoSingleton<FightManager>.I.arena.bounds);
          
            // hitPause seconds, 0.1 by default, elapse before the tile is destroyed.
            await Await.Seconds(hitPause);
          
            // delete the tile
            tile.Destroy();
          }
        }
      }
    }
  }
}
