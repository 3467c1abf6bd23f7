/*
 * Holds per-level stat arrays for a beast, read as a data table row, and looks up each value by
 * level.
 */
using DefaultNamespace;

namespace BeastBreaker.Data
{
    [System.Serializable]
    public class BeastStatProgression : DataTableRow
    {
        public int[] str;
        public int[] grw;
        public int[] ram;

        public float[] vitalHealthMod;
        public float[] coreHealthMod;

        /// <summary>
        /// Levels past the end reuse the last entry, so with three entries level 5 returns
        /// array[2]. The level must be non-negative and the array non-empty, or the indexing
        /// throws.
        /// </summary>
        private int GetValue(int level, int[] array)
        {
            if (level >= array.Length) return array[array.Length - 1];
            return array[level];
        }

        private float GetValue(int level, float[] array)
        {
            if (level >= array.Length) return array[array.Length - 1];
            return array[level];
        }

        public int GetStr(int level) => GetValue(level, str);
        public int GetGrw(int level) => GetValue(level, grw);
        public int GetRam(int level) => GetValue(level, ram);

        public float GetVitalMod(int level) => GetValue(level, vitalHealthMod);
        public float GetCoreMod(int level) => GetValue(level, coreHealthMod);
    }
}
