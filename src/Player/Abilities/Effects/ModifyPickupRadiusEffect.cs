/*
 * Changes the avatar's pickup radius by adding one additive modifier to the avatar state on each
 * execution. Each execution also subscribes to the avatar's ability-end event and records the
 * modifier it added. When that event fires, the handler unsubscribes itself and, if the effect is
 * temporary, removes every recorded modifier.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ModifyPickupRadiusEffect : UniversalBattleAbilityEffect
    {
        [SerializeField]
        [Tooltip("If true, automatically removes damage changes when ability finishes")]
        private bool isTemporary = true;
        
        public AbilityVariableReference amount;
        
        /// <summary>
        /// Tracks only the modifiers this effect added, so the end handler removes these and leaves
        /// any others in the avatar state list alone.
        /// </summary>
        private readonly List<AgnosticVariableModifier> modifiers = new List<AgnosticVariableModifier>();

        protected override async Task Execute()
        {
            this.targetAvatar.onAbilityEnd += OnAvatarAbilityEnd;
            
            var modifier = AgnosticVariableModifier.Add(amount.currentValue);
            this.avatarState.pickupRadiusModifiers.Add(modifier);
            
            this.modifiers.Add(modifier);
        }

        private async Task OnAvatarAbilityEnd(Ability ability)
        {
            this.targetAvatar.onAbilityEnd -= OnAvatarAbilityEnd;

            // When the effect is not temporary, the modifiers stay in the avatar state and in this
            // list.
            if (isTemporary)
            {
                foreach (var modifier in modifiers)
                {
                    this.avatarState.pickupRadiusModifiers.Remove(modifier);
                }
                this.modifiers.Clear();
            }
        }
    }
}
