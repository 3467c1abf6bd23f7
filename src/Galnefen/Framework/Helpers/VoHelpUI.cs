using UnityEngine;

namespace Galnefen
{
    public static class VoHelpUI
    {
        /// <summary>Whether the two rects overlap in world space, compared by their world corners.</summary>
        public static bool DoRectTransformsOverlap(RectTransform a, RectTransform b)
        {
            // Rect.Overlaps is strict, so two rects that only share an edge do not count as
            // overlapping.
            Rect rectA = GetWorldRect(a), rectB = GetWorldRect(b);
            return rectA.Overlaps(rectB);
        }

        static Rect GetWorldRect(RectTransform rectTransform)
        {
            Rect local = rectTransform.rect;
            Vector2 a = rectTransform.TransformPoint(local.min), b = rectTransform.TransformPoint(local.max);
            // Min/Max reorder the corners so a mirrored transform still gives a non-negative size.
            // For example, scale (-1,1) on local (-50,-50)..(50,50) gives corners (50,-50) and
            // (-50,50), which are rebuilt as (-50,-50) with size (100,100).
            Vector2 min = Vector2.Min(a, b), max = Vector2.Max(a, b);
            return new Rect(min, max - min);
        }
    }
}
