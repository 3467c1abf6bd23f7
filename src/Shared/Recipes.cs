/*
 * Defines a recipe as spark references plus an equipment reference. The loaded sparks and
 * equipment are not serialized, and isLoaded reports when both are set. CanAfford compares the
 * spark counts the recipe needs with the avatar's counts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;

namespace BeastBreaker.Shared {
    [Serializable]
    public class Recipe {
        public AssetReferenceSparkData[] sparkReferences;
        public AssetReferenceEquipment equipmentReference;

        [NonSerialized]
        public List<SparkData> sparks;
        [NonSerialized]
        public LegacyEquipment equipment;

        public bool isLoaded => equipment != null && sparks != null;

        /// <summary>
        /// Counts each spark's repeats: [Fire, Fire, Ice] needs 2 Fire and 1 Ice, and fails if the
        /// avatar holds fewer of any. The sparks must be loaded.
        /// </summary>
        public bool CanAfford(AvatarSparkData avatarSparkData) {
            Dictionary<SparkData, int> requiredSparks = new Dictionary<SparkData, int>();
            foreach (var sparkData in sparks) {
                if (!requiredSparks.ContainsKey(sparkData))
                    requiredSparks[sparkData] = 0;
                requiredSparks[sparkData]++;
            }

            foreach (var kvp in requiredSparks) {
                if (avatarSparkData.GetSparkCount(kvp.Key) < kvp.Value)
                    return false;
            }

            return true;
        }
    }
}
