/*
 * Maps each CellContents value to the ActivityData asset set for it in the inspector, and returns
 * null when no entry matches.
 */
using System;
using BeastBreaker.Roguelike.RogueMovement;
using System.Linq;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
	[CreateAssetMenu(fileName = "ActivityCellContentsMap", 
		menuName = "Beast Breaker/Roguelike/Prototype/ActivityCellContentsMap", order = 0)]
	public class ActivityCellContentsMap : ScriptableObject
	{
		public Mapping[] mappings;

		public ActivityData GetActivityData(CellContents contents)
		{
			// Scans in array order, so if two entries share the same contents the earlier one
			// wins.
			return mappings.FirstOrDefault(x => x.contents == contents)?.activityData;
		}

		[Serializable]
		public class Mapping
		{
			public CellContents contents;
			public ActivityData activityData;
		}
	}
}
