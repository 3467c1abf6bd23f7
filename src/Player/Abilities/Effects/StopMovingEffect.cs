/*
 * Halts either the avatar's projectile or the triggering projectile, and on impacts sets its
 * direction back to the pre-impact one.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Player.Abilities.Events;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class StopMovingEffect : UniversalBattleAbilityEffect
    {
        public Target target;
        
        public enum Target
        {
            Projectile,
            Avatar
        }
        
        protected override async Task Execute(
            PlayerAbilityTrigger trigger,
            Projectile projectile = null,
            ImpactRecord impact = null,
            MovePath path = null,
            AreaOfEffect aoe = null,
            int stepCount = 0)
        {
            // The avatar's projectile is used whenever no projectile was passed, even if target is
            // Projectile.
            var targetProjectile = projectile == null || target == Target.Avatar ? targetAvatar.projectile : projectile;
            
            targetProjectile.Stop();

            // With an impact, the stopped projectile's moveDir is set to the direction recorded
            // before the impact.
            if (impact != null)
            {
                targetProjectile.moveDir = impact.preImpactDir;
            }
        }
    }
}
