/*
 * Holds FMOD event paths for weapon sounds as an inspector-edited asset and resolves them from
 * enum keys. GetSound walks three lookups in order: weapon type picks one of the five Weapon
 * blocks, beast element picks a BeastType inside it, and tile type picks the event string. An
 * unhandled enum value or a null block at any step yields null, and each later step passes that
 * null straight through. GetLaunchSound reuses the weapon lookup and chooses between the two
 * launch events by movement type.
 */
using System;
using BeastBreaker.Data;
using FMODUnity;
using UnityEngine;

namespace BeastBreaker.Battle.Settings
{
    public class WeaponSoundSettings : ScriptableObject
    {
        /// <summary>
        /// EventRef makes the inspector offer an FMOD event picker for this path; the lookup
        /// methods here do not read it.
        /// </summary>
        [EventRef] public string avatarHitArena;

        /// <summary>
        /// One Weapon block per WeaponType; GetWeapon is the only method here that reads these five
        /// fields.
        /// </summary>
        [SerializeField] private Weapon swordImpact;
        [SerializeField] private Weapon bowImpact;
        [SerializeField] private Weapon daggerImpact;
        [SerializeField] private Weapon hammerImpact;
        [SerializeField] private Weapon spellbookImpact;

        /// <summary>
        /// Example: Bow, Forge and Core resolve to bowImpact.forge.core. A null result means the
        /// chain stopped at an unhandled enum value or a null block.
        /// </summary>
        public string GetSound(WeaponType weaponType, BeastElement beastElement, TileType tileType)
        {
            Weapon weapon = GetWeapon(weaponType);
            BeastType element = GetElement(weapon, beastElement);
            
            return GetTileSound(element, tileType);
        }
        
        /// <summary>
        /// Unlike GetSound, the unhandled case here returns an empty string rather than null.
        /// </summary>
        public string GetLaunchSound(WeaponType weaponType, AbilityMovementType movementType)
        {
            Weapon weapon = GetWeapon(weaponType);
            
            switch (movementType)
            {
                case AbilityMovementType.Player:
                    return weapon.avatarLaunch;
                case AbilityMovementType.Projectile:
                    return weapon.projectileLaunch;
                default:
                    return "";
            }
        }

        private Weapon GetWeapon(WeaponType weaponType)
        {
            switch (weaponType)
            {
                case WeaponType.Sword:
                    return swordImpact;
                case WeaponType.Bow:
                    return bowImpact;
                case WeaponType.Dagger:
                    return daggerImpact;
                case WeaponType.Hammer:
                    return hammerImpact;
                case WeaponType.Spellbook:
                    return spellbookImpact;
                default:
                    return null;
            }
        }

        private BeastType GetElement(Weapon weapon, BeastElement element)
        {
            // Lets GetSound pass a null weapon through without checking it itself.
            if (weapon == null)
                return null;
            
            switch (element)
            {
                case BeastElement.Shard:
                    return weapon.shard;
                case BeastElement.Growth:
                    return weapon.growth;
                case BeastElement.Forge:
                    return weapon.forge;
                case BeastElement.Arcane:
                    return weapon.arcane;
                default:
                    return null;
            }
        }
        
        private string GetTileSound(BeastType beastType, TileType tileType)
        {
            // Ends the null chain that GetElement may start.
            if (beastType == null)
                return null;
            
            switch (tileType)
            {
                case TileType.Scale:
                    return beastType.scale;
                case TileType.Core:
                    return beastType.core;
                case TileType.Barrier:
                    return beastType.barrier;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Per-weapon settings: two launch events and one BeastType for each BeastElement value.
        /// </summary>
        [Serializable]
        public class Weapon
        {
            [EventRef] public string avatarLaunch;
            [EventRef] public string projectileLaunch;
            public BeastType shard;
            public BeastType growth;
            public BeastType forge;
            public BeastType arcane;
        }
        
        /// <summary>
        /// One event path per TileType value, picked by GetTileSound.
        /// </summary>
        [Serializable]
        public class BeastType
        {
            [EventRef] public string scale;
            [EventRef] public string core;
            [EventRef] public string barrier;
        }
        
        public enum BeastElement
        {
            Shard,
            Growth,
            Forge,
            Arcane
        }
        
        public enum TileType
        {
            Scale,
            Core,
            Barrier
        }
    }
}
