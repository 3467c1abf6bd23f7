/*
 * Plays the FMOD event at eventPath as a one-shot each time the ability runs.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using FMODUnity;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class PlaySoundEffect : UniversalBattleAbilityEffect
    {
        /// <summary>
        /// EventRef lets the inspector select this path from FMOD events.
        /// </summary>
        [EventRef] public string eventPath;
        protected override async Task Execute()
        {
            SoundController.I.PlayOneShot(eventPath);
        }
    }
}
