/*
 * Fires the target avatar's essence when a projectile lands, up to a per-avatar cap. The cap is
 * the essence's numBounces if the avatar has an essence, otherwise DEFAULT_BOUNCE_COUNT. Impact
 * and pierce hooks share Apply, which ignores pierce-flagged impacts and counts each activation in
 * currentEssenceActivations.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Sound;

namespace BeastBreaker.Player.Abilities.Effects {
    public class ApplyEssenceEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce {
        private const int DEFAULT_BOUNCE_COUNT = 3;
        
        private async Task Apply(Projectile projectile, ImpactRecord impact, MovePath path) {
            // A null impact is not treated as a pierce and still counts toward the cap.
            if (impact != null && impact.isPierce) {
                return;
            }
            
            if (targetAvatar.essence != null) {
                if (targetAvatar.currentEssenceActivations < targetAvatar.essence.numBounces) {
                    // Incremented before awaiting; with numBounces 2, the first two calls apply
                    // and the third does nothing.
                    targetAvatar.currentEssenceActivations++;
                    await targetAvatar.essence.Apply(projectile, impact);
                    await targetAvatar.onApplyEssence?.Invoke(impact);
                }
            }
            else {
                // With no essence, only the onApplyEssence callback runs, capped at three
                // activations.
                if (targetAvatar.currentEssenceActivations < DEFAULT_BOUNCE_COUNT) {
                    targetAvatar.currentEssenceActivations++;
                    await targetAvatar.onApplyEssence?.Invoke(impact);
                }
            }
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            await Apply(projectile, impact, path);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path) {
            await Apply(projectile, impact, path);
        }
    }
}
