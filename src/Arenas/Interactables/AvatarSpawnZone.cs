using UnityEngine;

namespace BeastBreaker.Arenas.Interactables
{
    /// <summary>
    /// A rectangle of the beast's arena, centred on this transform, where the avatar may start a
    /// fight.
    /// </summary>
    public class AvatarSpawnZone : MonoBehaviour
    {
        [SerializeField] private Vector2 size = Vector2.one;

        /// <summary>
        /// A uniformly random point inside the zone, in world space.
        /// </summary>
        public Vector2 GetRandomLocation()
        {
            Vector2 center = transform.position;
            return center + new Vector2(Random.Range(-size.x, size.x), Random.Range(-size.y, size.y)) / 2f;
        }
    }
}
