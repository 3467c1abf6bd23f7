/*
 * Removes block from the target avatar's entity when a projectile impacts or pierces, and when the
 * ability starts or ends. Each hook funnels into Damage, which either clears all block or removes
 * a fixed amount. Every trigger affects targetAvatar's entity, not the entities the projectile
 * hit.
 */
using BeastBreaker.Esdo.Runtime;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Roguelike.Prototype.Abilities;
using System.Threading.Tasks;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ConsumeBlockEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce, IAbilityStart, IAbilityEnd
    {
        public bool consumeAll;
        /// <summary>
        /// The amount field is hidden in the inspector while consumeAll is set, because it is
        /// ignored then.
        /// </summary>
        [HideIfBool("consumeAll")]
        public int amount = 1;

        async Task Damage(Entity target, IDamageDealer source)
        {
            if (consumeAll)
            {
                await target.block.LoseAll();
            }
            else
            {
                await target.block.Lose(amount);
            }
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Damage(targetAvatar.entity, projectile.entity);
        }

        /// <summary>
        /// Start and end hooks pass the avatar entity as both target and source.
        /// </summary>
        public async Task OnAbilityStart()
        {
            await Damage(targetAvatar.entity, targetAvatar.entity);
        }

        public async Task OnAbilityEnd()
        {
            await Damage(targetAvatar.entity, targetAvatar.entity);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Damage(targetAvatar.entity, projectile.entity);
        }
    }
}
