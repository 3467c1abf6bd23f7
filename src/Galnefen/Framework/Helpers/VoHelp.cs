using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Galnefen
{
    /// <summary>
    /// General helpers: random picks and shuffles (UnityEngine.Random), index wrapping, easing
    /// curves, lerps and colours. Many are also extension methods.
    /// </summary>
    public static class VoHelp
    {
        // ---- Random ----

        public static bool CoinFlip() => Random.value < 0.5f;

        /// <summary>A random element, or default when the collection is empty.</summary>
        public static T PickRandom<T>(this IEnumerable<T> collection)
        {
            var list = collection as IList<T> ?? collection.ToList();
            return list.Count == 0 ? default : list[Random.Range(0, list.Count)];
        }

        public static T PickRandomFromArray<T>(this T[] array) => PickRandom(array);

        /// <summary>Shuffles in place (Fisher-Yates) and returns the same list.</summary>
        public static List<T> ShuffleList<T>(this List<T> list)
        {
            Shuffle(list);
            return list;
        }

        /// <summary>Shuffles the array in place and returns the same array.</summary>
        public static T[] ShuffleList<T>(this T[] array)
        {
            Shuffle(array);
            return array;
        }

        /// <summary>Shuffles the list in place.</summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int n = list.Count - 1; n > 0; n--)
            {
                int k = Random.Range(0, n + 1);
                (list[n], list[k]) = (list[k], list[n]);
            }
        }

        public static void Shuffle<T>(ref List<T> list) => Shuffle((IList<T>)list);

        const string randomStringChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        /// <summary>length random upper-case letters and digits.</summary>
        public static string RandomString(int length)
        {
            var builder = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                builder.Append(randomStringChars[Random.Range(0, randomStringChars.Length)]);
            }
            return builder.ToString();
        }

        // ---- Indices ----

        /// <summary>i wrapped into 0..count-1, also for negatives: WrapCount(-1, 4) is 3.</summary>
        public static int WrapCount(this int i, int count) => ((i % count) + count) % count;

        /// <summary>i wrapped into min..max-1: Wrap(5, 0, 4) is 1.</summary>
        public static int Wrap(this int i, int min, int max) => min + WrapCount(i - min, max - min);

        /// <summary>Row-major index of coords in a grid width cells wide.</summary>
        public static int OneDee(this Vector2Int coords, int width) => coords.y * width + coords.x;

        /// <summary>Coordinates of row-major index i in a grid width cells wide.</summary>
        public static Vector2Int TwoDee(this int i, int width) => new Vector2Int(i % width, i / width);

        /// <summary>An angle in degrees wrapped into 0..360.</summary>
        public static float WrapAngle(this float angle) => Mathf.Repeat(angle, 360f);

        // ---- Curves and lerps ----

        /// <summary>0 at t 0, 1 at t 0.5, 0 at t 1, repeating every 1.</summary>
        public static float ToOneAndBack(float t) => 1f - Mathf.Abs(Mathf.Repeat(t, 1f) * 2f - 1f);

        /// <summary>Sine wave mapped to 0..1.</summary>
        public static float SinWave(float t) => (Mathf.Sin(t) + 1f) * 0.5f;

        /// <summary>Cosine wave mapped to 0..1.</summary>
        public static float CosWave(float t) => (Mathf.Cos(t) + 1f) * 0.5f;

        /// <summary>Ease in: slow start.</summary>
        public static float SmoothIn(this float t) => t * t;

        /// <summary>Ease out: slow end.</summary>
        public static float SmoothOut(this float t) => 1f - (1f - t) * (1f - t);

        /// <summary>Stronger ease out.</summary>
        public static float SmoothOutHard(this float t) => 1f - Mathf.Pow(1f - t, 4f);

        /// <summary>Smoothstep applied the given number of times; more is steeper in the middle.</summary>
        public static float Smooth(float t, int iterations)
        {
            for (int i = 0; i < iterations; i++)
            {
                t = t * t * (3f - 2f * t);
            }
            return t;
        }

        /// <summary>Unclamped lerp: t outside 0..1 goes past a or b.</summary>
        public static float FreeLerp(float a, float b, float t) => a + (b - a) * t;

        /// <summary>From a to b at t 0.5 and back to a at t 1.</summary>
        public static float ReturnLerp(float a, float b, float t) => Mathf.Lerp(a, b, ToOneAndBack(Mathf.Clamp01(t)));

        /// <summary>Inverse of an unclamped lerp: where value lies from min (0) to max (1); 0 when min equals max.</summary>
        public static float Delerp(float min, float max, float value) => max == min ? 0f : (value - min) / (max - min);

        public static Vector2 Delerp(Vector2 min, Vector2 max, Vector2 value) => new Vector2(Delerp(min.x, max.x, value.x), Delerp(min.y, max.y, value.y));

        public static bool IsClose(Vector2 a, Vector2 b, float distance) => (a - b).sqrMagnitude <= distance * distance;

        // ---- Colours ----

        /// <summary>The colour with its alpha multiplied by alpha.</summary>
        public static Color Alpha(this Color color, float alpha) => new Color(color.r, color.g, color.b, color.a * alpha);

        /// <summary>The colour with its alpha replaced by alpha.</summary>
        public static Color HardAlpha(this Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);

        /// <summary>"RRGGBB" in upper-case hex, without alpha or '#'.</summary>
        public static string ColorToHex(this Color color)
        {
            string Part(float value) => Mathf.RoundToInt(Mathf.Clamp01(value) * 255f).ToString("X2");
            return Part(color.r) + Part(color.g) + Part(color.b);
        }

        /// <summary>Reads "RRGGBB" or "RRGGBBAA", with or without a leading '#'.</summary>
        public static Color HexToColor(this string hex)
        {
            hex = hex.TrimStart('#');
            float Part(int i) => System.Convert.ToByte(hex.Substring(i * 2, 2), 16) / 255f;
            return new Color(Part(0), Part(1), Part(2), hex.Length >= 8 ? Part(3) : 1f);
        }

        // ---- Objects ----

        /// <summary>Moves every renderer on the object and its children to the named sorting layer.</summary>
        public static void SetSortingLayer(this GameObject gameObject, string sortingLayerName)
        {
            foreach (var renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.sortingLayerName = sortingLayerName;
            }
        }

        /// <summary>Puts the object and all its children on the layer.</summary>
        public static void SetLayerRecursive(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                child.gameObject.SetLayerRecursive(layer);
            }
        }
    }
}
