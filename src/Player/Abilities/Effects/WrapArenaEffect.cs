/*
 * On impact, moves the projectile across the arena by negating the coordinate of the edge it is
 * heading toward.
 */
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
        /// How far ahead the path is checked for the arena edge the projectile crosses first.
        /// </summary>
        private const float LOOKAHEAD_DIST = 500f;
        
        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            projectile.moveDir = impact.preImpactDir;

            var arena = FightManager.I.arena;
            var pos = (Vector2)projectile.transform.position;
            var dir = projectile.moveDir;
            // Each t is the ray parameter to the edge ahead on that axis, and is infinite when
            // that component of dir is zero. For pos (3, 1), dir (1, 0) and right 5, tx is 2 and
            // ty is infinite, so x flips to -3.
            float tx = dir.x > 0 ? (arena.right - pos.x) / dir.x : dir.x < 0 ? (arena.left - pos.x) / dir.x : float.PositiveInfinity;
            float ty = dir.y > 0 ? (arena.top - pos.y) / dir.y : dir.y < 0 ? (arena.bottom - pos.y) / dir.y : float.PositiveInfinity;

            if (tx <= ty && tx <= LOOKAHEAD_DIST)
            {
                pos.x *= -1;
            }

            // A tie, as at a corner, flips both axes.
            if (ty <= tx && ty <= LOOKAHEAD_DIST)
            {
                pos.y *= -1;
            }

            // Assigning the Vector2 back sets z to 0.
            projectile.transform.position = pos;
        }
    }
}
