/*
 * Scales the AOE data of the runner's projectile each time the ability runs.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Utility;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ScaleAoeEffect : UniversalBattleAbilityEffect
    {
        [SerializeField][Tooltip("This is multiplied by the current scale")] private AbilityVariableReference scaleMultiplier = new AbilityVariableReference(1);
        [SerializeField] private float scale = 1;
        
        protected override async Task Execute()
        {
            // The factor is the variable's current value times the fixed scale; a multiplier of
            // 1.5 with scale 2 passes 3 to ModScale.
            runner.projectileData.aoeData.ModScale(scaleMultiplier.currentValue * scale);
        }
    }
}
