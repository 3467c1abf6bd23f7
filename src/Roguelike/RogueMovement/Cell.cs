/*
 * Defines a cell's serializable save shape and the live cell. The live cell holds its coordinates,
 * activity, tile and warning flag, and derives wall, sand, exit and blocking checks from the
 * activity type. Its setters raise onWarningChange or onContentsChange so bound views redraw;
 * writing the public fields directly raises nothing.
 */
using System;

using BeastBreaker.Roguelike.Prototype;

using UnityEngine;
using Data.ProgressionPrototype.Tilemap;
using Galnefen.State;

namespace BeastBreaker.Roguelike.RogueMovement
{
    [Serializable]
    public class CellSave
    {
        public Vector2Int coords;
        public string activity;
        public object activityState;
        public bool isWarning;
    }
    public class Cell : GameStateData<CellSave>
    {
        public Action onWarningChange;
        public Action onContentsChange;

        public Vector2Int coords;
        public ActivityData? activity = null;
        public IGameStateData? activityState = null;
        public TileDefinition? tile = null;

        /// <summary>
        /// Map generation sets this so a cell counts as blocking while routes are tested; cells
        /// that are neither wall nor sand block only while this flag is set.
        /// </summary>
        public bool tempBlocking { get; set; } = false;

        public bool isWall => activityType == ActivityType.Wall;
        public bool isSand => activityType == ActivityType.Sand;
        public bool isExit => activityType == ActivityType.Exit;
        public bool isBlocking => isWall || isSand || tempBlocking;
        public ActivityType activityType => activity != null ? activity.type : ActivityType.None;

        public bool isWarning = false;

        /// <summary>
        /// Returns null when there is no state or the state is not a T.
        /// </summary>
        public T? GetActivityState<T>() where T : class => activityState as T;

        public void SetWarning(bool flag)
        {
            isWarning = flag;
            onWarningChange?.Invoke();
        }

        public void SetActivity(ActivityData activity)
        {
            this.activity = activity;
            onContentsChange?.Invoke();
        }

        public void SetTile(TileDefinition tile)
        {
            this.tile = tile;
            onContentsChange?.Invoke();
        }

        public void ClearActivity()
        {
            activity = null;
            onContentsChange?.Invoke();
        }

        /// <summary>
        /// Raises onContentsChange without changing anything, so bound views are forced to redraw.
        /// </summary>
        public void Refresh() => onContentsChange?.Invoke();
    }
}
