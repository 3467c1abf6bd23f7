using System.Threading.Tasks;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class WrapArenaEffect : BattleAbilityEffect, IProjectileImpact
    {
        /// <summary>
        /// A far lookahead point tells which arena edge the projectile is heading past.
        /// </summary>
        private const float LOOKAHEAD_DIST = 500f;
        
        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            // Travel direction is restored to before the bounce so the wrap continues the original
            // path.
            projectile.moveDir = impact.preImpactDir;

            var arena = FightManager.I.arena;
            var pos = (Vector2)projectile.transform.position;
            var targetPos = pos + projectile.moveDir * LOOKAHEAD_DIST;

            // Mirroring through zero assumes the arena is centered on the origin, e.g. x 4.5
            // becomes -4.5 on the opposite side.
            if (targetPos.x > arena.right || targetPos.x < arena.left)
            {
                pos.x *= -1;
            }

            if (targetPos.y > arena.top || targetPos.y < arena.bottom)
            {
                pos.y *= -1;
            }

            projectile.transform.position = pos;
        }
    }
}
