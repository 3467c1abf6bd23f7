/*
 * On projectile impact, pins the projectile to the living entity it hit and tells its DaggerItem
 * that it is now attached.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Pickups;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class StickToPartEffect : BattleAbilityEffect, IProjectileImpact
    {
        private void Attach(Projectile projectile, ImpactRecord impact)
        {
            // At most one hit entity may be alive: SingleOrDefault returns null when none is and
            // throws when more than one is.
            var entity = impact.hitEntities.SingleOrDefault(e => e.isAlive);
            if (entity)
            {
                // The projectile is moved to the impact point before reparenting, so it then
                // follows the entity from there.
                projectile.transform.position = impact.pos;
                projectile.transform.SetParent(entity.transform);

                if (projectile.TryGetComponent(out DaggerItem dagger))
                {
                    AsyncUtils.FireAndForget(() => dagger.OnAttachToObject(entity));
                }
                else
                {
                    Debug.LogError($"Dagger {projectile.name} does not have a DaggerItem component!", projectile);
                }
            }
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            Attach(projectile, impact);
        }
    }
}
