/*
 * Grants the target avatar ammo, multiplied by the number of objects hit on a projectile impact.
 */
using BeastBreaker.Player.Abilities.Config;
using BeastBreaker.Player.Stats;
using BeastBreaker.Roguelike.Prototype.Abilities;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class GainAmmoEffect : UniversalBattleAbilityEffect
    {
        public AbilityVariableReference amount;

        protected override async Task Execute(PlayerAbilityTrigger trigger, Projectile projectile = null, Records.ImpactRecord impact = null, MovePath path = null, AreaOfEffect aoe = null, int stepCount = 0)
        {
            int hits = 1;

            // Only ProjectileImpact multiplies; example: 2 objects hit with an amount of 3 gives 6
            // ammo, and other triggers give the amount once.
            if (trigger == PlayerAbilityTrigger.ProjectileImpact)
            {
                hits = impact.numObjectsHit;
            }

            await targetAvatar.ammo.Gain(hits * amount.currentValue);
        }
    }
}
