/*
 * Plays the one-shot launch sound when the ability runs, looked up from the weapon type and the
 * ability's movement type. The weapon is fixed to Sword, and when no sound is configured it logs a
 * warning and plays nothing.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Roguelike.Prototype.Abilities;
using FMODUnity;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class PlayLaunchSoundEffect : UniversalBattleAbilityEffect
    {
        protected override async Task Execute()
        {
            var weapon = WeaponType.Sword;
            var path = SingletonManager<SettingsManager>.I.WeaponSoundSettings.GetLaunchSound(weapon, ability.movementType);
            if (string.IsNullOrEmpty(path))
            {
                // The warning names only the weapon, even though the lookup also depends on
                // ability.movementType.
                Debug.LogWarning($"No launch sound is setup for {weapon}");
                return;
            }
            
            SoundController.I.PlayOneShot(path);
        }
    }
}
