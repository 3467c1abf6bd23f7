/*
 * Raises every damage variable of the running ability by a fixed amount through named variable
 * modifiers, and can take them off again when the avatar's ability ends. Execute subscribes to the
 * ability-end event, adds one modifier per damage variable to the ability, and refreshes each
 * variable's frozen value. The end handler unsubscribes and, when the effect is temporary, removes
 * every recorded modifier from the ability.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ModifyPlayerDamageEffect : UniversalBattleAbilityEffect
    {
        [SerializeField]
        private int amount = 1;

        [SerializeField]
        [Tooltip("If true, automatically removes damage changes when ability finishes")]
        private bool isTemporary = true;
        
        /// <summary>
        /// Holds the modifiers added in Execute, so the end handler removes exactly these from the
        /// ability.
        /// </summary>
        private readonly List<NamedVariableModifier> modifiers = new List<NamedVariableModifier>();

        protected override async Task Execute()
        {
            this.targetAvatar.onAbilityEnd += OnAvatarAbilityEnd;
            
            foreach (var damageVar in runner.GetDamageVariables())
            {
                // Example: with an amount of 1 and two damage variables, two modifiers are added,
                // one for each variable name.
                var modifier = NamedVariableModifier.Add(damageVar.name, amount);
                this.modifiers.Add(modifier);
                runner.ability.AddVariableModifier(modifier);
                
                damageVar.Unfreeze();
                damageVar.Freeze();   // refresh current value
            }
        }

        private async Task OnAvatarAbilityEnd(Ability playerAbility)
        {
            this.targetAvatar.onAbilityEnd -= OnAvatarAbilityEnd;
            
            if (isTemporary)
            {
                foreach (var damageVar in runner.GetDamageVariables())
                {
                    foreach (var modifier in this.modifiers)
                    {
                        runner.ability.RemoveVariableModifier(modifier);
                    }
                }
                this.modifiers.Clear();
            }
        }
    }
}
