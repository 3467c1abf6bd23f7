/*
 * When an AOE spawns, it feeds a TrigonAreaOfEffect the corner points taken from the target avatar
 * and the runner's projectiles. The avatar's position comes first, followed by each projectile in
 * the runner's order.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class SetupTrigonEffect : BattleAbilityEffect, IProjectileAoeSpawn
    {
        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            // Requires two or more projectiles, so the trigon gets at least three points; with two
            // projectiles, SetPoints receives exactly three.
            if (runner.projectiles.Count < 2)
            {
                Debug.LogError("Unable to setup trigon because there are less than 2 projectiles");
                return;
            }

            var trigon = aoe.GetComponent<TrigonAreaOfEffect>();
            var points = new[]
            {
                targetAvatar.transform.position,
            }.ToList();
            foreach (var p in runner.projectiles)
            {
                points.Add(p.transform.position);
            }
            
            trigon.SetPoints(points);
        }
    }
}
