/*
 * Tracks how many whole sparks and leftover motes the player holds for each spark type, and which
 * spark types have been seen. GetOrAdd creates an entry on first access, even when a read method
 * makes the call. DiscoverNewSparks compares the amounts held with the discovered list so each
 * newly owned type is reported once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BeastBreaker.Data
{
    public class AvatarSparkData
    {
        private readonly Dictionary<SparkData, SparkAmounts> amounts;
        private readonly List<SparkData> discoveredSparks;
        
        public AvatarSparkData()
        {
            amounts = new Dictionary<SparkData, SparkAmounts>();
            discoveredSparks = new List<SparkData>();
        }

        public void ModifySparkCount(SparkData sparkData, int amount)
        {
            SparkAmounts sparks = GetOrAdd(sparkData);
            
            //clamp
            sparks.sparks = Mathf.Max(sparks.sparks + amount, 0);
        }
        
        public void ModifyMoteCount(SparkData sparkData, int amount)
        {
            SparkAmounts sparks = GetOrAdd(sparkData);
            // Motes roll over into sparks. With motesPerSpark 5, 3 motes and an amount of 4 make
            // 7, so one spark is added and 2 motes remain.
            sparks.sparks += Mathf.FloorToInt((sparks.motes + amount) / (float)sparkData.motesPerSpark);
            sparks.motes = (sparks.motes + amount) % sparkData.motesPerSpark;
        }
        
        public int GetSparkCount(SparkData sparkData)
        {
            // A null spark gives 0; any other spark gets an entry of zeros if it had none.
            return GetOrAdd(sparkData)?.sparks ?? 0;
        }
        
        public int GetMoteCount(SparkData sparkData)
        {
            return GetOrAdd(sparkData)?.motes ?? 0;
        }

        public IEnumerable<(SparkData, SparkAmounts)> GetAll() => amounts.Select(amount => (amount.Key, amount.Value));

        private SparkAmounts GetOrAdd(SparkData sparkData)
        {
            if (sparkData == null) return null;
            if (amounts.TryGetValue(sparkData, out SparkAmounts value))
            {
                return value;
            }
            
            value = new SparkAmounts();
            amounts.Add(sparkData, value);
            return value;
        }

        public bool HasDiscovered(SparkData spark)
        {
            return discoveredSparks.Contains(spark);
        }

        public void MarkAsDiscovered(SparkData spark)
        {
            discoveredSparks.Add(spark);
        }

        /// <summary>
        /// Returns the spark types whose spark and mote total is positive and that were not yet
        /// discovered. It also marks them, so a later call skips them.
        /// </summary>
        public List<SparkData> DiscoverNewSparks()
        {
            var newSparks = new List<SparkData>();

            foreach (var (sparkData, sparkAmounts) in GetAll())
            {
                if (sparkAmounts.sparks + sparkAmounts.motes <= 0) continue; //user doesn't have any
                if (HasDiscovered(sparkData)) continue;

                newSparks.Add(sparkData);
                MarkAsDiscovered(sparkData);
            }

            return newSparks;
        }

        public List<SparkData> GetAllDiscovered()
        {
            // Returns the internal list itself, so changes made by the caller alter the discovered
            // set.
            return discoveredSparks;
        }
        
        public class SparkAmounts
        {
            public int sparks;
            public int motes;
        }
    }
}
