/*
 * Gives the target avatar's entity block, multiplied by the impact's hit count whenever an impact
 * is present.
 */
using BeastBreaker.Player.Abilities.Config;
using BeastBreaker.Player.Stats;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class GainBlockEffect : UniversalBattleAbilityEffect
    {
        public AbilityVariableReference amount;

        /// <summary>
        /// Fire-and-forget: Execute returns without waiting for the block gain to complete.
        /// </summary>
        async void Gain(int hits)
        {
            await targetAvatar.entity.block.Gain(hits * amount.currentValue);
        }

        protected override async Task Execute(PlayerAbilityTrigger trigger, Projectile projectile = null, ImpactRecord impact = null, MovePath path = null, AreaOfEffect aoe = null, int stepCount = 0)
        {
            // Any trigger that supplies an impact multiplies by its hit count, not just projectile
            // impacts; example: 4 hits with an amount of 2 gives 8 block.
            if(impact != null)
            {
                Gain(impact.numObjectsHit);
            }
            else
            {
                Gain(1);
            }
        }
    }
}
