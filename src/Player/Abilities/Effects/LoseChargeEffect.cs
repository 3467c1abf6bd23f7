/*
 * Takes charge away from the target avatar when the ability starts or when one of its projectiles
 * impacts or pierces. The loss mode chooses between removing a fixed amount and clearing all
 * charge. The fixed amount is read from an ability variable at each event. Every handler awaits
 * the shared LoseCharge helper, so the loss finishes before the handler's task completes.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class LoseChargeEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce, IAbilityStart
    {
        public enum LossMode
        {
            Fixed,
            All,
        }
        
        public LossMode lossMode;
        
        /// <summary>
        /// Shown in the inspector only for Fixed mode, and ignored when the mode is All.
        /// </summary>
        [ShowIfEnum("lossMode", nameof(LossMode.Fixed))]
        public AbilityVariableReference fixedLoss = new AbilityVariableReference(1);

        private async Task LoseCharge(Avatar avatar)
        {
            // A mode value outside the two declared cases matches no branch and removes no charge.
            switch (lossMode)
            {
                case LossMode.Fixed:
                    await avatar.charge.Lose(fixedLoss.currentValue);
                    break;
                case LossMode.All:
                    await avatar.charge.LoseAll();
                    break;
            }
        }
        
        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await LoseCharge(targetAvatar);
        }

        public async Task OnAbilityStart()
        {
            await LoseCharge(targetAvatar);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await LoseCharge(targetAvatar);
        }
    }
}
