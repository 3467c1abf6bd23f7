/*
 * Designer asset holding map generation settings. These are ranges for the grid's width and
 * height, the activity used as a wall, a list of spawn rules and a config for the sand controller.
 * Each spawn rule names an activity, how many to place and in which position ranges. It also sets
 * placement limits, an optional mindmap requirement, and what to spawn next to the activity.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Beasts.Battle;
using BeastBreaker.Beasts.Maze;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Controllers;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Roguelike.RogueMovement
{
    [CreateAssetMenu(fileName = "MapGenerator", menuName = "Beast Breaker/Roguelike/Prototype/Map Generator")]
    public class MapGenerator : ScriptableObject
    {
        public IntRange width;
        public IntRange height;
        public ActivityData wall;

        public List<SpawnRule> spawnRules;
        public SandController.Config sandControllerConfig;

        [Serializable]
        public class SpawnRule
        {
            public string name;
            public ActivityData contents;
            public IntRange count;

            public IntRange xPosition;
            public IntRange yPosition;

            [Tooltip("Spawn walls above and below this activity")]
            public bool funnel;

            [Header("Spawn Rules")]
            [Tooltip(
                "Will not allow this to spawn next to a cell that already has the same type of activity.")]
            public bool disableAdjacentCopies;

            /// <summary>
            /// When set, mindmapNode names the node that this rule depends on.
            /// </summary>
            public bool requiresMindmapUnlock;

            [ShowIfBool("requiresMindmapUnlock")]
            public string mindmapNode;

            [Header("Adjacencies")] public SpawnAdjacentBehavior spawnAdjacentBehavior;

            /// <summary>
            /// Not used when spawnAdjacentBehavior is None.
            /// </summary>
            [HideIfEnum("spawnAdjacentBehavior", nameof(SpawnAdjacentBehavior.None))]
            public ActivityData spawnAdjacent;

            [ShowIfEnum("spawnAdjacentBehavior", nameof(SpawnAdjacentBehavior.Surround), nameof(SpawnAdjacentBehavior.BlockPath))]
            public int maxAdjacentSpawns = 4;

            public enum SpawnAdjacentBehavior
            {
                None,
                Surround,
                SpawnLeft,
                SpawnRight,
                BlockPath
            }
        }
    }
}
