/*
 * Removes ammo from the target avatar when the effect executes, either an amount scaled by hits or
 * all of it.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class LoseAmmoEffect : UniversalBattleAbilityEffect
    {
        public AbilityVariableReference amount;

        private async Task Lose(int hits)
        {
            
        }

        protected override async Task Execute(PlayerAbilityTrigger trigger, Projectile projectile = null, ImpactRecord impact = null,
            MovePath path = null, AreaOfEffect aoe = null, int stepCount = 0)
        {
            int numHits = 1;
            // Only projectile impacts scale the loss by the number of objects hit, and every other
            // trigger counts as one hit. Example: an amount of 2 on an impact that hits 3 objects
            // removes 6.
            if (trigger == PlayerAbilityTrigger.ProjectileImpact)
            {
                numHits = impact.numObjectsHit;
            }

            var lossAmount = amount.currentValue;
            // An amount of -1 is a sentinel that empties all ammo instead of being treated as a
            // count.
            if (lossAmount == -1)
            {
                await targetAvatar.ammo.LoseAll();
            }
            else
            {
                await targetAvatar.ammo.Lose(numHits * lossAmount);
            }
        }
    }
}
