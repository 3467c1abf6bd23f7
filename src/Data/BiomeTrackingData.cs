/*
 * Groups the settings a biome uses during tracking: a background colour, spawned objects, a
 * materials icon, craftable essences and consumables, a generator prefab and two speed-buff flags.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    [System.Serializable]
    public class BiomeTrackingData
    {
        public Color backgroundColor = Color.black;
        public AssetReferenceGameObject[] objects = new AssetReferenceGameObject[0];
        public AssetReferenceSprite materialsIcon;
        public EssenceData[] craftableEssences;
        public LegacyConsumableData[] craftableConsumables;
        
        public AssetReferenceGameObject generator;
        public bool hasSpeedBuff;
        public bool guaranteedSpeedBuff;
    }
}
