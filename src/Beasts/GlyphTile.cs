/*
 * Ties an object to one glyph entry by id. The entry is looked up lazily and cached, and listeners
 * are notified just before the component removes itself.
 */
using System;
using BeastBreaker.Data;
using JetBrains.Annotations;
using UnityEngine;

namespace BeastBreaker.Beasts
{
    public class GlyphTile : MonoBehaviour
    {
        public ArcaneGlyphsData arcaneGlyphsData;
        public string glyphId;

        private ArcaneGlyphsData.GlyphData glyphData;

        public event Action<GlyphTile> onDestroyed;

        [CanBeNull]
        public ArcaneGlyphsData.GlyphData glyph => glyphData ?? (glyphData = arcaneGlyphsData.GetGlyph(glyphId));

        public void Destroy()
        {
            onDestroyed?.Invoke(this);
            // Destroy with this component as the argument removes only the component, not its
            // GameObject.
            Destroy(this);
        }
    }
}
