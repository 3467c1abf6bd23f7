/*
 * Stops a projectile and queues it for destruction when the effect runs with a projectile.
 */
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class DestroyProjectileEffect : UniversalBattleAbilityEffect
    {
        protected override async Task Execute(PlayerAbilityTrigger trigger, Projectile projectile = null, ImpactRecord impact = null, MovePath path = null, AreaOfEffect aoe = null, int stepCount = 0)
        {
            // Triggers that supply no projectile do nothing.
            if (projectile != null)
            {
                Debug.Log($"Queuing the destruction of projectile \"{projectile}\" for DestroyProjectileEffect");
                // Movement is halted first; destruction is only queued, so the projectile is not
                // removed immediately.
                projectile.Stop();
                projectile.QueueDestruction();
            }
        }
    }
}
