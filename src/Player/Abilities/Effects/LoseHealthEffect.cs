/*
 * Damages the target avatar's own entity by a configured amount through its attack-and-damage
 * path, optionally bypassing block.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class LoseHealthEffect : UniversalBattleAbilityEffect
    {
        public AbilityVariableReference healthLoss = new AbilityVariableReference(1);
        
        /// <summary>
        /// When true, the damage is applied with block ignored.
        /// </summary>
        public bool ignoreBlock;
        
        protected override async Task Execute(
            PlayerAbilityTrigger trigger,
            Projectile projectile = null,
            ImpactRecord impact = null,
            MovePath path = null,
            AreaOfEffect aoe = null,
            int stepCount = 0)
        {
            // When a projectile triggered the effect, its entity is passed as the damage source;
            // otherwise the damage has no dealer.
            IDamageDealer dealer = projectile == null ? null : projectile.entity;
            await this.targetAvatar.entity.AttackAndDamage(healthLoss.currentValue, dealer, ignoreBlock: ignoreBlock);
        }
    }
}
