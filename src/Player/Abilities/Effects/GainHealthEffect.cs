/*
 * Restores health to the target avatar's entity by the configured amount, one point by default,
 * each time the effect executes.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class GainHealthEffect : UniversalBattleAbilityEffect
    {
        public AbilityVariableReference healthGain = new AbilityVariableReference(1);
        
        protected override async Task Execute()
        {
            await this.targetAvatar.entity.health.Gain(healthGain.currentValue);
        }
    }
}
