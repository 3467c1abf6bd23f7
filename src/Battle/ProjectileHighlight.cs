/*
 * Hides this highlight while the linked projectile moves and shows it again when the move ends.
 */
using UnityEngine;

namespace BeastBreaker.Battle
{
public class ProjectileHighlight : MonoBehaviour
{
    [SerializeField]
    Projectile projectile;
    
    void Awake()
    {   
        // Subscribed in Awake rather than OnEnable, so the handlers stay attached while this
        // object is inactive and the end-move event can turn it back on.
        projectile.onStartMove += OnProjectileStartMove;
        projectile.onEndMove += OnProjectileEndMove;   
    }

    void OnDestroy()
    {
        projectile.onStartMove -= OnProjectileStartMove;
        projectile.onEndMove -= OnProjectileEndMove;
    }

    void OnProjectileStartMove(Projectile projectile)
    {
        gameObject.SetActive(false);
    }

    void OnProjectileEndMove(Projectile projectile, MovePath arg)
    {
        gameObject.SetActive(true);
    }
}
}
