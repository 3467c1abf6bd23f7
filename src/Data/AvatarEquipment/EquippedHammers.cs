/*
 * Lays out four hammer slots. A kit fills all of them, a haft part takes slots 2 and 3, and any
 * other part type takes slots 0 and 1. A component sits at its component type's integer value, and
 * the index argument goes unused.
 */
using System;
using BeastBreaker.Data.Equipment;
using UnityEngine;

namespace BeastBreaker.Data.AvatarEquipment
{
    public class EquippedHammers : EquippedWeapons
    {
        public EquippedHammers() : base(4) { }

        public override void Equip(LegacyWeapon weapon, int index)
        {
            switch (weapon)
            {
                case LegacyHammerKit kit:
                    for (int i = 0; i < weapons.Length; i++)
                        weapons[i] = kit;
                    break;
                case LegacyHammerPart part:
                    switch (part.partType)
                    {
                        // Only Haft is named here; every other part type falls to the default and
                        // covers the first two slots.
                        case LegacyHammerPart.PartType.Haft:
                            weapons[3] = part;
                            weapons[2] = part;
                            break;
                        default:
                            weapons[0] = part;
                            weapons[1] = part;
                            break;
                    }

                    break;
                case LegacyHammerComponent comp:
                    weapons[(int)comp.compType] = comp;
                    break;
                default:
                    throw new ArgumentException("Weapon " + weapon.name + " is not a HammerWeapon");
            }
        }

        /// <summary>
        /// Always returns 0, whatever weapon is passed, since component slots here carry no caller
        /// index.
        /// </summary>
        public override int IndexOf(LegacyWeapon weapon)
        {
            return 0;
        }

        public override LegacyWeapon GetWeapon<TComponent>(TComponent type, int index)
        {
            if (typeof(TComponent) != typeof(HammerComponentType))
            {
                return null;
            }
            
            // The index argument is ignored, and the enum's integer value is the slot.
            return weapons[(int)(object)type];
        }
    }
}
