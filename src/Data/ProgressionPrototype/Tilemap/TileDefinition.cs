/*
 * Tile asset with a sprite, a footprint size and a priority. IsValidPosition accepts pos only if
 * every cell in the size.x by size.y rectangle starting there exists, is a wall and has no tile
 * yet.
 */
using BeastBreaker.Roguelike.RogueMovement;
using UnityEngine;

namespace Data.ProgressionPrototype.Tilemap
{
	[CreateAssetMenu(fileName = "Tile", menuName = "Beast Breaker/Roguelike/Prototype/Tile")]
	public class TileDefinition : ScriptableObject
	{
		public Sprite sprite;
		public Vector2Int size;
		public int priority;
		
		public bool IsValidPosition(CityMap grid, Vector2Int pos)
		{
			for (int r = pos.y; r < pos.y + size.y; r++)
			{
				for (int c = pos.x; c < pos.x + size.x; c++)
				{
					Cell cell = grid.GetCell(c, r);
					if (cell == null || !cell.isWall || cell.tile != null)
						return false;
				}
			}

			return true;
		}
	}
}
