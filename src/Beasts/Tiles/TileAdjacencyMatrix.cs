/*
 * Keeps an undirected tile graph as two mirrored directed lists per tile GameObject, plus a count
 * of pairs, and rebuilds it across Unity serialization. AddAdjacency and RemoveAdjacency edit both
 * directions through the private one-way helpers. GetAdjacentTiles and AreTilesAdjacent only read
 * the dictionary. Unity does not serialize the dictionary, so OnBeforeSerialize flattens it into
 * three hidden lists and OnAfterDeserialize rebuilds both the dictionary and the pair count from
 * them. Clear empties the dictionary and resets the count together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    public class TileAdjacencyMatrix : MonoBehaviour, ISerializationCallbackReceiver
    {
        [SerializeField]
        bool _isVisible = true;
        public bool isVisible => _isVisible;

        [SerializeField, ShowIfBool("_isVisible")]
        float _scale = 1;
        public float scale => _scale;

        [SerializeField, ShowIfBool("_isVisible")]
        Color _color = Color.red;
        public Color color => _color;

        /// <summary>
        /// Keyed by the tile's GameObject; each list holds the GameObjects it touches, and a pair
        /// linked through AddAdjacency appears in both lists.
        /// </summary>
        Dictionary<GameObject, List<GameObject>> adjacencies = new Dictionary<GameObject, List<GameObject>>();

        /// <summary>
        /// Counts pairs, not directed entries: one AddAdjacency of A and B adds two list entries
        /// but only one to this count.
        /// </summary>
        int numAdjacencies;

        /// <summary>
        /// Returns a new list on each call, so callers may change it. A null tile or a tile with no
        /// entry gives an empty list, and neighbours that were destroyed or lack a Tile component
        /// are skipped.
        /// </summary>
        public List<Tile> GetAdjacentTiles(Tile tile)
        {
            List<Tile> tiles = new List<Tile>();

            if (tile != null)
            {
                if (adjacencies.ContainsKey(tile.gameObject))
                {
                    foreach (GameObject tileObject in adjacencies[tile.gameObject])
                    {
                        if (tileObject != null)
                        {
                            Tile component = tileObject.GetComponent<Tile>();
                            if (component != null)
                            {
                                tiles.Add(component);
                            }
                        }
                    }
                }
            }

            return tiles;
        }

        public void AddAdjacency(Tile tile1, Tile tile2)
        {
            // The && short-circuits, so the reverse link is tried only when the forward link was
            // new, and the count rises only when both directions were added; adding A,B twice
            // leaves the count at one.
            if (AddMonodirectionalAdjacency(tile1, tile2) && AddMonodirectionalAdjacency(tile2, tile1))
            {
                numAdjacencies++;
            }
        }

        /// <summary>
        /// Returns true only when the link was newly added; null tiles or an existing link return
        /// false. The list for fromTile is created on first use.
        /// </summary>
        bool AddMonodirectionalAdjacency(Tile fromTile, Tile toTile)
        {
            if (fromTile == null || toTile == null)
            {
                return false;
            }

            if (!adjacencies.ContainsKey(fromTile.gameObject))
            {
                adjacencies.Add(fromTile.gameObject, new List<GameObject>());
            }

            List<GameObject> tileAdjacencies = adjacencies[fromTile.gameObject];

            if (!tileAdjacencies.Contains(toTile.gameObject))
            {
                tileAdjacencies.Add(toTile.gameObject);
                return true;
            }

            return false;
        }

        public void RemoveAdjacency(Tile tile1, Tile tile2)
        {
            if (RemoveMonodirectionalAdjacency(tile1, tile2) && RemoveMonodirectionalAdjacency(tile2, tile1))
            {
                numAdjacencies--;
            }
        }

        /// <summary>
        /// An emptied list stays in the dictionary; the key is never removed here.
        /// </summary>
        bool RemoveMonodirectionalAdjacency(Tile fromTile, Tile toTile)
        {
            if (fromTile == null || toTile == null)
            {
                return false;
            }

            if (adjacencies.ContainsKey(fromTile.gameObject))
            {
                adjacencies[fromTile.gameObject].Remove(toTile.gameObject);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only tile1's list is checked; the mirrored entry that AddAdjacency keeps makes argument
        /// order irrelevant for pairs added through it.
        /// </summary>
        public bool AreTilesAdjacent(Tile tile1, Tile tile2)
        {
            return (
                tile1 != null &&
                tile2 != null &&
                adjacencies.ContainsKey(tile1.gameObject) &&
                adjacencies[tile1.gameObject].Contains(tile2.gameObject)
            );
        }

        /// <summary>
        /// Parallel flattening of the dictionary: keys[i] owns the next lengths[i] entries of
        /// values, taken in order.
        /// </summary>
        [SerializeField, HideInInspector]
        List<GameObject> serializedAdjacencyKeys = new List<GameObject>();
        [SerializeField, HideInInspector]
        List<int> serializedAdjacencyLengths = new List<int>();
        [SerializeField, HideInInspector]
        List<GameObject> serializedAdjacencyValues = new List<GameObject>();

        public int GetNumberOfAdjacencies()
        {
            return numAdjacencies;
        }

        public void Clear()
        {
            adjacencies.Clear();
            numAdjacencies = 0;
        }

        #region ISerializationCallbackReceiver
        /// <summary>
        /// Null keys (destroyed tiles) are dropped together with their lists, and null neighbours
        /// are dropped from each list, with the length counting only the neighbours kept. Example:
        /// A:[B,C], B:[A], C:[A] gives keys [A,B,C], lengths [2,1,1] and values [B,C,A,A].
        /// </summary>
        public void OnBeforeSerialize()
        {
            serializedAdjacencyKeys.Clear();
            serializedAdjacencyLengths.Clear();
            serializedAdjacencyValues.Clear();

            foreach (KeyValuePair<GameObject, List<GameObject>> keyVal in adjacencies)
            {
                GameObject key = keyVal.Key;

                if (key != null)
                {
                    int updatedAdjacenciesCount = 0;
                    List<GameObject> updatedValue = keyVal.Value;
                    serializedAdjacencyKeys.Add(key);

                    foreach (GameObject value in updatedValue)
                    {
                        if (value != null)
                        {
                            updatedAdjacenciesCount++;
                            serializedAdjacencyValues.Add(value);
                        }
                    }

                    serializedAdjacencyLengths.Add(updatedAdjacenciesCount);
                }
            }
        }

        public void OnAfterDeserialize()
        {
            // A new dictionary is built rather than cleared. The pair count is recomputed from the
            // lists because the count field itself is not serialized.
            adjacencies = new Dictionary<GameObject, List<GameObject>>();
            numAdjacencies = 0;

            int currentValueIndex = 0;
            for (int i = 0; i < serializedAdjacencyKeys.Count; i++)
            {
                GameObject key = serializedAdjacencyKeys[i];
                List<GameObject> value = new List<GameObject>();
                int adjacenciesLength = serializedAdjacencyLengths[i];
                numAdjacencies += adjacenciesLength;

                // currentValueIndex walks the flat values list; in the example above, key B reads
                // values[2..2].
                for (int y = currentValueIndex; y < currentValueIndex + adjacenciesLength; y++)
                {
                    GameObject subvalue = serializedAdjacencyValues[y];
                    value.Add(subvalue);
                }

                adjacencies.Add(key, value);

                currentValueIndex += adjacenciesLength;
            }

            // Every pair was stored in both directions, so the entry total is halved: the
            // example's 4 entries give 2 pairs.
            numAdjacencies /= 2;
        }
        #endregion
    }
}
