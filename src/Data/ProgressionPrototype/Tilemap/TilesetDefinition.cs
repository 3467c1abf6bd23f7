/*
 * Set of tile definitions plus an empty tile, created on first access and cached so the tileset
 * keeps returning that one instance.
 */
using UnityEngine;

namespace Data.ProgressionPrototype.Tilemap
{
	[CreateAssetMenu(fileName = "Tileset", menuName = "Beast Breaker/Roguelike/Prototype/Tileset")]
	public class TilesetDefinition : ScriptableObject
	{
		private TileDefinition _empty;
		
		public TileDefinition   empty    => _empty != null ? _empty : _empty = CreateInstance<TileDefinition>();
		public TileDefinition[] tiles;
	}
}
