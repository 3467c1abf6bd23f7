/*
 * Picks and plays a one-shot impact sound for projectile impacts, pierces, AOE overlaps and
 * performed attacks, all of which pass their ImpactRecord to Play. The sound is looked up from the
 * weapon type, the current beast's element and the kind of tile first hit. An avatar projectile
 * hitting the arena plays its own fixed sound instead.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle.Settings;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using FMODUnity;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class PlayImpactSoundEffect : BattleAbilityEffect, IProjectileImpact, IProjectilePierce,
        IProjectileAoeOverlap, IPerformedAttack
    {
        private void Play(ImpactRecord impact)
        {
            // The weapon type is fixed to Sword here, so only element and tile type vary the
            // lookup.
            var weaponType = WeaponType.Sword;
            var elementType = WeaponSoundSettings.BeastElement.Shard;
            // Maps the beast's element onto the sound settings' element; any value not listed
            // keeps the Shard default set just above.
            switch (FightManager.I.beast.identity.element.type)
            {
                case BeastElementType.Shard:
                    elementType = WeaponSoundSettings.BeastElement.Shard;
                    break;
                case BeastElementType.Growth:
                    elementType = WeaponSoundSettings.BeastElement.Growth;
                    break;
                case BeastElementType.Forge:
                    elementType = WeaponSoundSettings.BeastElement.Forge;
                    break;
                case BeastElementType.Arcane:
                    elementType = WeaponSoundSettings.BeastElement.Arcane;
                    break;
            }

            // Checked before any target lookup, so an arena hit by the avatar's own projectile
            // never reaches the tile-based sound, even if entities were hit too.
            if (impact.projectile == FightManager.I.avatar.projectile && impact.didHitArena)
            {
                // special case where avatar hits arena
                SoundController.I.PlayOneShot(SingletonManager<SettingsManager>.I.WeaponSoundSettings.avatarHitArena);
                return;
            }

            // Only the first hit entity decides the tile type; with no hit entities, no sound
            // plays.
            var target = impact.hitEntities.FirstOrDefault();
            if (target == null) return;

            var tileType = WeaponSoundSettings.TileType.Scale;
            BeastCore core;
            // Core is checked first, so a target that has both BeastCore and BeastBarrier counts
            // as Core; a target with neither stays Scale.
            if (target.TryGetComponent(out core))
            {
                tileType = WeaponSoundSettings.TileType.Core;
            }
            else
            {
                BeastBarrier barrier;
                if (target.TryGetComponent(out barrier))
                {
                    tileType = WeaponSoundSettings.TileType.Barrier;
                }
            }
            var path = SingletonManager<SettingsManager>.I.WeaponSoundSettings.GetSound(weaponType, elementType, tileType);
            // A missing entry for the element/tile combination logs a warning naming all three
            // keys and plays nothing.
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogWarning($"No impact sound is setup for {weaponType}_{elementType}_{tileType}");
                return;
            }
            
            SoundController.I.PlayOneShot(path);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            Play(impact);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            Play(impact);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            Play(impact);
        }

        /// <summary>
        /// Attacks have no impact parameter of their own, so the impact stored on the attack record
        /// is used.
        /// </summary>
        public async Task OnPerformedAttack(AttackRecord attack)
        {
            Play(attack.impact);
        }
    }
}
