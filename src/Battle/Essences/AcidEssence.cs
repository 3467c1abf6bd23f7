/*
 * Applies the serialized modifier prefab to each living, non-core entity in the area of effect
 * that has a BeastBreakable and does not already carry that modifier.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.GlyphActions;
using BeastBreaker.Beasts.Parts;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Battle.Essences
{
  public class AcidEssence : Essence
  {
    [SerializeField] private AcidEssenceModifier modifierPrefab;

    protected override async Task OnAoeOverlap(List<Entity> entities)
    {
      foreach (var entity in entities)
      {
        var beastBreakable = entity.GetComponent<BeastBreakable>();

        if (beastBreakable == null)
          continue;

        // Checking the prefab first keeps a tile from stacking a second copy of the same modifier.
        if (beastBreakable.HasTileModifier(modifierPrefab))
          continue;

        if (!entity.isAlive || entity.isBeastCore)
          continue;

        beastBreakable.AddTileModifier(modifierPrefab);
      }
    }
  }
}
