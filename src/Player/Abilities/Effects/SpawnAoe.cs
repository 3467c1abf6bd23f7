/*
 * Flashes the aoePrefab AOE from a projectile's current position in four cases: at ability start,
 * when a projectile stops moving, and on impact or pierce. The direction and impact passed depend
 * on the event.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;
using BeastBreaker.Battle;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class SpawnAoe : BattleAbilityEffect, IProjectileImpact, IAbilityStart, IProjectileEndMove, IProjectilePierce
    {
        public AreaOfEffect aoePrefab;

        async Task FlashAoe(Projectile projectile, Vector2 dir, ImpactRecord impact = null)
        {
            // Uses the projectile's aoeData scale, or 1 when the projectile has no aoeData.
            await projectile.FlashAoe(aoePrefab, projectile.transform.position, dir, projectile.aoeData?.scale ?? 1, impact);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            // Impacts and pierces aim along the direction the projectile had before the hit and
            // forward the impact record.
            await FlashAoe(projectile, impact.preImpactDir, impact);
        }

        public async Task OnAbilityStart()
        {
            // At ability start there is no impact, so the avatar's own projectile and its current
            // move direction are used.
            await FlashAoe(targetAvatar.projectile, targetAvatar.projectile.moveDir);
        }

        public async Task OnProjectileEndMove(Projectile projectile, MovePath path)
        {
            await FlashAoe(projectile, projectile.moveDir);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await FlashAoe(projectile, impact.preImpactDir, impact);
        }
    }
}
