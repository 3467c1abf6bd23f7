/*
 * Editor-created asset holding glyph entries, each pairing a string id with a sprite, and finds an
 * entry by its id.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Arcane Glyphs Data", order = 0)]
    public class ArcaneGlyphsData : ScriptableObject
    {
        [Serializable]
        public class GlyphData
        {
            public string id;
            public Sprite sprite;
        }
        
        public GlyphData[] glyphs = Array.Empty<GlyphData>();

        public GlyphData GetGlyph(string id)
        {
            // Linear search for an exact id match: returns null when nothing matches, and the
            // earliest entry when ids repeat.
            return this.glyphs.FirstOrDefault(x => x.id == id);
        }
    }
}
