/*
 * Flashes an area of effect at a projectile's current position several times in a row, either when
 * the projectile finishes moving or when it impacts. The number of flashes comes from an ability
 * variable. A fixed delay comes before each flash, and one more delay follows the last flash
 * before SpawnAoe returns.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityAsync;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class MultiAoeDamage : BattleAbilityEffect, IProjectileEndMove, IProjectileImpact
    {
        public AbilityVariableReference repeatCount;
        
        public float delayBetweenHits = 0.075f;

        private async Task SpawnAoe(Projectile projectile)
        {
            // Example: a count of 3 and a delay of 0.075 s gives three flashes and about 0.3 s of
            // waiting in total; a count of zero or less gives no flashes but still waits once.
            var num = repeatCount.currentValue;
            
            for (int i = 0; i < num; i++)
            {
                await Await.Seconds(delayBetweenHits);
                
                // Uses current impact transform regardless if projectile has moved
                await projectile.FlashAoe(projectile.transform.position, projectile.moveDir, null);
            }
            
            // Aftermath - wait a while before ending aoe, for visual draw
            await Await.Seconds(delayBetweenHits);
        }
        
        public async Task OnProjectileEndMove(Projectile projectile, MovePath path)
        {
            await SpawnAoe(projectile);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await SpawnAoe(projectile);
        }
    }
}
