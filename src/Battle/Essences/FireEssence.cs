/*
 * Essence that places the scorched tile modifier on each living, non-core beast part it hits,
 * skipping entities without a BeastBreakable part.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.Essences {
    public class FireEssence : Essence {
        [SerializeField] private ScorchedEssenceEffect modifierPrefab;

        protected override async Task OnAoeOverlap(List<Entity> entities) {
            foreach (var entity in entities) {
                var part = entity.GetComponent<BeastBreakable>();
                
                // We don't care about damaging beasts themselves
                if (part == null || part.HasTileModifier(modifierPrefab) || !entity.isAlive || entity.isBeastCore) continue;
                // Parts that already carry this modifier are skipped above, so repeated hits do
                // not add it again.
                part.AddTileModifier(modifierPrefab);
            }
        }
    }
}
