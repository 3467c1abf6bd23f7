/*
 * Asset describing one tier of a run: the map generator and tileset, pools of regular, elite and
 * boss beasts with their level settings, arena appearance, shadow color, win and lose music, and
 * spark drop ranges per beast class.
 */
using BeastBreaker.Data;
using BeastBreaker.Roguelike.RogueMovement;
using Data.ProgressionPrototype.Tilemap;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Properties;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen;
using Galnefen.AssetManagement;

namespace BeastBreaker.Roguelike.Prototype
{
    [CreateAssetMenu(fileName = "TierData", menuName = "Beast Breaker/Roguelike/Prototype/TierData", order = 0)]
    public class TierData : AddressableScriptableObject
    {
        public RogueMovement.MapGenerator mapGenerator;
        public TilesetDefinition tileset;

        public BeastIdentity[] beasts;
        public BeastIdentity[] elites;
        public BeastIdentity[] bosses;

        public int baseBeastLevel = 5;
        public int beastLevelModPerX = 2;
        public int beastLevelModElite = 1;
        public int bossLevel = 20;

        [Header("Appearance")]
        public BeastAppearanceData beastAppearance;
        public AssetReferenceGameObject arenaBackground;
        public Color shadowColor;

        [Header("Audio")]
        public MusicTrack winTrack;
        public MusicTrack loseTrack;

        [Header("Economy")]
        public List<SparkDropData> sparkDrops = new List<SparkDropData>();

        /// <summary>
        /// Single throws InvalidOperationException unless exactly one entry has this beast class,
        /// so a class that is missing from sparkDrops and one listed twice both throw.
        /// </summary>
        public SparkDropData GetDropData(BeastClass beastClass)
        {
            return sparkDrops.Single(data => data.beastClass == beastClass);
        }
    }

    [Serializable]
    public class SparkDropData
    {
        public BeastClass beastClass;
        public IntRange vitalCoreSparks;
        public IntRange sideCoreSparks;
    }
}
