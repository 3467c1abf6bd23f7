/*
 * Lays out four sword-and-shield slots. A kit fills all of them, a sword part takes slots 0 and 1,
 * and any other part type takes slots 2 and 3. A component sits at its component type's integer
 * value and ignores the index.
 */
using System;
using BeastBreaker.Data.Equipment;
using UnityEngine;

namespace BeastBreaker.Data.AvatarEquipment
{
    public class EquippedSwords : EquippedWeapons
    {
        public EquippedSwords() : base(4) { }

        public override void Equip(LegacyWeapon weapon, int index)
        {
            switch (weapon)
            {
                case LegacySwordShieldKit kit:
                    for (int i = 0; i < weapons.Length; i++)
                        weapons[i] = kit;
                    break;
                case LegacySwordShieldPart part:
                    switch (part.partType)
                    {
                        // Only the Sword part type is named here; every other part type covers the
                        // last two slots.
                        case LegacySwordShieldPart.PartType.Sword:
                            weapons[1] = part;
                            weapons[0] = part;
                            break;
                        default:
                            weapons[3] = part;
                            weapons[2] = part;
                            break;
                    }

                    break;
                case LegacySwordShieldComponent comp:
                    // A component overwrites whatever kit or part held that slot, so a kit can end
                    // up sharing the array with components.
                    weapons[(int)comp.compType] = comp;
                    break;
                default:
                    throw new ArgumentException("Weapon " + weapon.name + " is not a SwordWeapon");
            }
        }

        public override int IndexOf(LegacyWeapon weapon)
        {
            // Always returns 0, which matches the index-free component layout.
            return 0;
        }

        public override LegacyWeapon GetWeapon<TComponent>(TComponent type, int index)
        {
            // Any enum type other than SwordComponentType gives null.
            if (typeof(TComponent) != typeof(SwordComponentType))
            {
                return null;
            }
            
            return weapons[(int)(object)type];
        }
    }
}
