/*
 * Makes a projectile destroy itself when its movement ends, by subscribing to the Projectile's
 * onEndMove event in Awake; it also carries an icon sprite.
 */
using UnityEngine;

namespace BeastBreaker
{
    [RequireComponent(typeof(Projectile))]
    public class Arrow : MonoBehaviour
    {
        public Sprite icon;
        public Projectile projectile { get; private set; }
        
        void Awake()
        {
            projectile = GetComponent<Projectile>();
            projectile.onEndMove += OnEndMove;
        }

        void OnEndMove(Projectile projectile, MovePath path)
        {
            projectile.QueueDestruction();
        }

        
    }
}
