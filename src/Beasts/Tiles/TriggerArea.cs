/*
 * Tests whether a point lies inside the world-space outline of the TileShape on the same
 * GameObject, which is cached in Awake.
 */
using BeastBreaker.Extensions;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.Tiles
{
    [RequireComponent(typeof(TileShape))]
    public class TriggerArea : MonoBehaviour
    {
        public TileShape shape { get; private set; }

        private void Awake()
        {
            shape = GetComponent<TileShape>();
        }

        public bool ContainsPoint(Vector3 point)
        {
            return VoHelp2D.IsPointInPolygon(point, shape.GetPath());
        }
    }
}
