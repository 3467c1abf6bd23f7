/*
 * Maps tile adjacency patterns to a sprite with flip and rotation settings. GetSpriteInfo returns
 * the first entry whose matrix equals the given one, or null when none matches.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace Data.ProgressionPrototype.Tilemap
{
	[CreateAssetMenu(fileName = "AutoTileDefinition", menuName = "Beast Breaker/Roguelike/Prototype/AutoTileDefinition", order = 0)]
	public class AutoTileDefinition : ScriptableObject
	{
		public SpriteInfo[] sprites;

		public SpriteInfo GetSpriteInfo(TileAdjacencyMatrix matrix)
		{
			return sprites.FirstOrDefault(x => x.matrix == matrix);
		}

		[Serializable]
		public class SpriteInfo
		{
			public Sprite              sprite;
			public TileAdjacencyMatrix matrix;
			public bool                flipH;
			public bool                flipV;
			[Range(0f, 360f)]
			public float               rotation;
		}
	}
}
