/*
 * Writes a configured message to the Unity log whenever the ability effect executes.
 */
using BeastBreaker.Roguelike.Prototype.Abilities;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class DebugLogEffect : UniversalBattleAbilityEffect
    {
        [SerializeField] private string text;
        [SerializeField] private AbilityVariableReference reference;

        protected override async Task Execute()
        {
            if(reference.isValid)
            {
                // With a valid reference, the text acts as a format string, and its {0}
                // placeholder receives the reference's current value.
                Debug.Log(string.Format(text, reference.currentValue));
            }
            else
            {
                Debug.Log(text);
            }
        }
    }
}
