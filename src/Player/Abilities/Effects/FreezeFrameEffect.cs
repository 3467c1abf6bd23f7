/*
 * Briefly freezes the world for hit-stop feedback, shrinking the freeze each time one is applied.
 */
using BeastBreaker.Player.Abilities.Config;
using BeastBreaker.Roguelike.Prototype.Abilities;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class FreezeFrameEffect : UniversalBattleAbilityEffect
    {
        public float duration = 0.1f;
        public float repeatedFreezeLengthModifier = 0.9f;

        /// <summary>
        /// Static, so the count is shared by every instance and rises by one for each freeze
        /// applied.
        /// </summary>
        public static int freezeCount;

        protected override async Task Execute()
        {
            if (duration <= 0)
            {
                return;
            }

            float realAmount = duration;
            // Example: duration 0.1 with modifier 0.9 gives 0.1, then 0.09, then 0.081 on
            // successive freezes.
            for (int i = 0; i < freezeCount; i++)
            {
                realAmount *= repeatedFreezeLengthModifier;
            }

            // The global freeze-frame multiplier from GameManager scales the final length.
            World.Freeze(realAmount * VoSingleton<GameManager>.I.freezeFrameMultiplier);
            freezeCount += 1;
        }
    }
}
