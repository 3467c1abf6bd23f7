/*
 * Abstract check that subclasses implement to accept or reject a tile origin position.
 */
using UnityEngine;

namespace Data.ProgressionPrototype.Tilemap
{
	public abstract class TileRule
	{
		public abstract bool Check(Vector2Int origin);
	}
}
