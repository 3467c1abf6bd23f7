/*
 * Instantiates the particles prefab at points tied to ability events: dealt damage, impacts, AOE
 * spawns and overlaps, and ability start. Damage and impact events use the impact's position and
 * surface normal angle. The other events use a position with angle 0. Spawned instances are not
 * kept or destroyed here.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class SpawnParticlesDEPRECATEDEffect : BattleAbilityEffect, IDealtDamage, IProjectileImpact, IProjectileAoeSpawn,
        IProjectileAoeOverlap, IAbilityStart
    {
        public GameObject particles;

        private void Spawn(Vector3 position, float normalAngle)
        {
            // The 2D angle is turned into a rotation by VoHelp2D.GetQuaternion, so particles face
            // along the given normal.
            Object.Instantiate(particles, position, VoHelp2D.GetQuaternion(normalAngle));
        }
        
        public async Task OnDealtDamage(DamageRecord damage)
        {
            // Uses the impact stored on the damage record, so its position and normal match the
            // hit that caused the damage.
            Spawn(damage.impact.pos, damage.impact.normalAngle);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            Spawn(impact.pos, impact.normalAngle);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            // AOE events use the projectile's current position with no rotation, not the AOE or
            // overlap point.
            Spawn(projectile.transform.position, 0);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            Spawn(projectile.transform.position, 0);
        }

        public async Task OnAbilityStart()
        {
            // At ability start the particles appear at the target avatar with no rotation.
            Spawn(targetAvatar.transform.position, 0);
        }
    }
}
