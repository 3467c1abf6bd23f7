/*
 * Delays for duration seconds (default 0.1) through UnityAsync, so awaiting callers resume after
 * that pause.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityAsync;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class WaitEffect : UniversalBattleAbilityEffect
    {
        public float duration = 0.1f;

        protected override async Task Execute()
        {
            await Await.Seconds(duration);
        }
    }
}
