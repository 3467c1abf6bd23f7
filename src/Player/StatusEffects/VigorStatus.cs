/*
 * Follows the avatar's abilities by subscribing to damage dealt by each ability's
 * BattleAbilityRunner while the ability runs and unsubscribing when it ends. The runner is looked
 * up again at the end, so the same component has to be on the ability at start and end for the
 * handler to be removed. The damage handler only logs a warning.
 */
using System.Threading.Tasks;

using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
    public class VigorStatus : StatusEffect
    {
        protected override void StartListeners()
        {
            avatar.onAbilityStart += OnAvatarAbilityStart;
            avatar.onAbilityEnd += OnAvatarAbilityEnd;
        }
        
        protected override void StopListeners()
        {
            avatar.onAbilityStart -= OnAvatarAbilityStart;
            avatar.onAbilityEnd -= OnAvatarAbilityEnd;
        }
        
        private async Task OnAvatarAbilityStart(Ability ability)
        {
            ability.GetComponent<BattleAbilityRunner>().onDealtDamage += OnDealtDamage;
        }
        
        private async Task OnAvatarAbilityEnd(Ability ability)
        {
            ability.GetComponent<BattleAbilityRunner>().onDealtDamage -= OnDealtDamage;
        }
        
        private async Task OnDealtDamage(DamageRecord damage)
        {
            Debug.LogWarning("NOT IMPLEMENTED");
        }
    }
}
