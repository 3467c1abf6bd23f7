using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Galnefen
{
    /// <summary>A float range; Range() picks a value between min and max.</summary>
    [Serializable]
    public struct FloatRange
    {
        public float min;
        public float max;

        public FloatRange(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public float Range() => Random.Range(min, max);
    }

    /// <summary>An int range with both ends included.</summary>
    [Serializable]
    public struct IntRange
    {
        public int min;
        public int max;

        public IntRange(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>A value from min to max, both included.</summary>
        public int Pick() => Random.Range(min, max + 1);

        /// <summary>
        /// A picked value wrapped into 0..count-1, so negatives count from the end: with count 10,
        /// -1 gives 9.
        /// </summary>
        public int PickWrapped(int count) => VoHelp.WrapCount(Pick(), count);
    }

    /// <summary>count dice of the given number of sides.</summary>
    [Serializable]
    public struct Dice
    {
        public int sides;
        public int count;

        public Dice(int sides, int count)
        {
            this.sides = sides;
            this.count = count;
        }

        /// <summary>Sum of count rolls of 1..sides.</summary>
        public int Roll()
        {
            int total = 0;
            for (int i = 0; i < count; i++)
            {
                total += Random.Range(1, sides + 1);
            }
            return total;
        }
    }

    /// <summary>
    /// A Vector2 usable as a dictionary or set key: two vectors are equal when they round to the
    /// same point at the given scale (1 compares whole units, 100 hundredths).
    /// </summary>
    public readonly struct HashVector : IEquatable<HashVector>
    {
        public readonly Vector2 vector;
        readonly long x;
        readonly long y;

        public HashVector(Vector2 vector, float scale = 1000f)
        {
            this.vector = vector;
            x = (long)Math.Round(vector.x * scale);
            y = (long)Math.Round(vector.y * scale);
        }

        public bool Equals(HashVector other) => x == other.x && y == other.y;
        public override bool Equals(object obj) => obj is HashVector other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => vector.ToString();
    }
}
