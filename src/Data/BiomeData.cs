/*
 * Configures a biome asset: tracking visuals, per-element beast appearances, audio, expedition map
 * text and locations, and the beast entries with their health modifiers and a level cap.
 * AvatarData reads locationCount, locationNames, helpText, generatesRandomExpeditions and
 * maxBeastLevel when it generates random expeditions.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Biome")]
    public class BiomeData : AddressableScriptableObject
    {
        /// <summary>
        /// Keeps values saved under the old field name. AvatarData.IsBiomeUnlocked still matches
        /// against the asset's object name, not this field.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("name")]
        public string displayName;
        public Biome biome;
        public bool skipTracking;
        public bool doNotShowUnlock;
        /// <summary>
        /// Pin indices are drawn from 0 up to one less than this count.
        /// </summary>
        public int locationCount;

        public AssetReferenceSprite backgroundImage;
        
        [Header("Tracking")]
        public BiomeTrackingData trackingData;
        public BeastAppearanceData shardAppearance;
        public BeastAppearanceData growthAppearance;
        public BeastAppearanceData forgeAppearance;
        public BeastAppearanceData arcaneAppearance;
        public AssetReferenceGameObject arenaBackground;
        public Color shadowColor;
        
        /// <summary>
        /// Returns null for any element type other than the four listed.
        /// </summary>
        public BeastAppearanceData GetBeastAppearance(BeastElementType elementType)
        {
            switch (elementType)
            {
                case BeastElementType.Shard:
                    return shardAppearance;
                case BeastElementType.Growth:
                    return growthAppearance;
                case BeastElementType.Forge:
                    return forgeAppearance;
                case BeastElementType.Arcane:
                    return arcaneAppearance;
            }

            return null;
        }
        
        [Header("Audio")]
        public MusicTrack musicTrack;
        public MusicTrack winTrack;
        public MusicTrack loseTrack;
        public AmbienceTrack ambienceTrack;
        [FMODUnity.EventRef] 
        public string trackingMoveSound;
        
        [Header("New Game +")]
        public BiomeData ngpBaseBiome;
        
        public bool generatesRandomExpeditions = true;
        [Header("Expedition Map")]
        public string helpText = "{0} calls for aid.";
        public string[] locationNames = new string[0];

        [Header("Beasts")] 
        public float healthModifier = 1;
        public float nonVitalHealthModifier = 1;
        public float newGamePlusCoreHealthModifier = 1;
        public BiomeBeastData[] beasts = new BiomeBeastData[0];
        /// <summary>
        /// Caps the renown-based level of current-biome expeditions and serves as the base level of
        /// past-biome expeditions.
        /// </summary>
        public int maxBeastLevel = 1;
    }
}
