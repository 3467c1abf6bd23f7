/*
 * Caches the attached TileShape in Awake; RequireComponent keeps one on the same object.
 */
using UnityEngine;
using BeastBreaker.Data;
using BeastBreaker.Beasts.Tiles;

namespace BeastBreaker {

    [RequireComponent(typeof(TileShape))]
    public class PackingPolygon : MonoBehaviour {
        
        public TileShape shape { get; private set; }

        void Awake() {
            shape = GetComponent<TileShape>();
        }
    }
}
