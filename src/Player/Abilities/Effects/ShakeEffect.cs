/*
 * Shakes the world camera with the configured shake definition when the ability runs.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using Galnefen;
using Galnefen.FX;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ShakeEffect : UniversalBattleAbilityEffect
    {
        public AbilityVariableReference magnitudeMultiplier = new AbilityVariableReference(1);
        public Galnefen.FX.ShakeDefinition shake;
        public float magnitude = 1;
        
        protected override async Task Execute()
        {
            // Final magnitude is the fixed magnitude times the variable's current value; 2 and 1.5
            // give a shake of 3.
            WorldCamera.I.shaker.Shake(shake, magnitude * magnitudeMultiplier.currentValue);
        }
    }
}
