/*
 * Groups a beast's core and scale tiles by glyph id and keeps each core invulnerable while any
 * scale with the same glyph is alive. Start walks every child GlyphTile, sorts it into the cores
 * or scales map, hooks scale death and resurrection plus tile destruction, then runs UpdateCores
 * once. UpdateCores runs again on each scale death or resurrection. RemoveGlyph drops a scale from
 * every glyph set and unhooks its handlers.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using TMPro;
using BeastBreaker.Beasts.Parts;

namespace BeastBreaker.Beasts
{
    public class BeastArcane : MonoBehaviour
    {
        /// <summary>
        /// Cores per glyph id; the HashSet stores a core only once even if it is added twice.
        /// </summary>
        private readonly Dictionary<string, HashSet<BeastCore>> cores = new();
        /// <summary>
        /// Scales per glyph id, read by UpdateCores to count the living scales for each core's
        /// glyph.
        /// </summary>
        private readonly Dictionary<string, HashSet<BeastScale>> scales = new();

        private void Start()
        {
            foreach (var tile in gameObject.GetComponentsInChildren<GlyphTile>())
            {
                // The tile's BeastBreakable is tested as a core first, then as a scale; a tile
                // that is neither only logs a warning but still gets the destruction handler
                // below.
                if (tile.GetComponent<BeastBreakable>() is BeastCore core)
                {
                    if (cores.TryGetValue(tile.glyph.id, out var glyphCores))
                    {
                        glyphCores.Add(core);
                    }
                    else
                    {
                        // The first tile seen for a glyph creates that glyph's set.
                        cores.Add(tile.glyph.id, new() { core });
                    }
                }
                else if (tile.GetComponent<BeastBreakable>() is BeastScale scale)
                {
                    if (scales.TryGetValue(tile.glyph.id, out var glyphScales))
                    {
                        glyphScales.Add(scale);
                    }
                    else
                    {
                        scales.Add(tile.glyph.id, new() { scale });
                    }
                    // Only scales are hooked, since only a scale's life state changes a core's
                    // invulnerability.
                    scale.entity.onDie += OnScaleDie;
                    scale.entity.onResurrect += OnScaleResurrect;
                }
                else
                {
                    Debug.LogWarning($"GlyphTile {tile.name} is not a Core or Scale!", tile);
                }

                tile.onDestroyed += RemoveGlyph;
            }

            // Runs after every tile is collected so each core starts with the right
            // invulnerability.
            UpdateCores();
        }

        private void UpdateCores()
        {
            foreach(var kvp in cores)
            {
                // Looks up scales by the core's glyph id; a glyph with cores but no scales counts
                // as zero scales alive.
                int numScalesAlive = scales.TryGetValue(kvp.Key, out var glyphScales) ? glyphScales.Count(IsScaleAlive) : 0;
                // Set isInvulnerable to true if numScalesAlive is over zero
                foreach (var core in kvp.Value)
                {
                    // The previous value is kept only to log changes.
                    var old = core.entity.isInvulnerable;
                    // Example: a glyph with 3 scales, 2 dead, gives 1 alive and stays
                    // invulnerable; once all 3 are dead the count is 0 and the core becomes
                    // vulnerable.
                    core.entity.isInvulnerable = numScalesAlive > 0;
                    // The health display is refreshed on every pass, changed or not.
                    core.healthDisplay.UpdateDisplay(null);
                    if (old != core.entity.isInvulnerable) {
                        Debug.Log($"Core with glyph {kvp.Key} isInvulnerable changed to {core.entity.isInvulnerable}");
                    }
                }
            }
        }

        /// <summary>
        /// The null check counts a destroyed scale as dead, since Unity objects compare equal to
        /// null once destroyed.
        /// </summary>
        private static bool IsScaleAlive(BeastScale scale) => scale != null && scale.entity.isAlive;

        private async Task OnScaleDie(Records.DeathRecord record)
        {
            var glyph = record.targetEntity.GetComponent<GlyphTile>();
            if (glyph == null)
            {
                RemoveGlyph(glyph);
            }
            UpdateCores();
        }

        private async Task OnScaleResurrect() => UpdateCores();

        /// <summary>
        /// Removes the tile's scale from every glyph set, not only its own glyph's set, then
        /// unhooks the death, resurrection and destruction handlers.
        /// </summary>
        private void RemoveGlyph(GlyphTile tile)
        {
            var entity = tile.GetComponent<Entity>();
            var scale = entity.GetComponent<BeastScale>();
            
            foreach (var kvp in scales)
            {
                kvp.Value.Remove(scale);
            }

            entity.onDie -= OnScaleDie;
            entity.onResurrect -= OnScaleResurrect;
            tile.onDestroyed -= RemoveGlyph;
        }
    }
}
