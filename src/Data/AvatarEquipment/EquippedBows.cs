/*
 * Lays out the bow's four equipped slots. A kit fills all four, a bow part takes slots 0 and 1,
 * and a quiver part takes slots 2 and 3. A component takes one slot, found by adding the caller's
 * index to its component type's integer value.
 */
using System;
using BeastBreaker.Data.Equipment;
using UnityEngine;

namespace BeastBreaker.Data.AvatarEquipment
{
    public class EquippedBows : EquippedWeapons
    {
        public EquippedBows() : base(4) { }

        public override void Equip(LegacyWeapon weapon, int index)
        {
            switch (weapon)
            {
                case LegacyBowKit kit:
                    for (int i = 0; i < weapons.Length; i++)
                        weapons[i] = kit;
                    break;
                case LegacyBowPart part:
                    switch (part.partType)
                    {
                        case LegacyBowPart.PartType.Bow:
                            weapons[0] = part;
                            weapons[1] = part;
                            break;
                        case LegacyBowPart.PartType.Quiver:
                            weapons[2] = part;
                            weapons[3] = part;
                            break;
                    }

                    break;
                case LegacyBowComponent comp:
                    // For example, a component whose type converts to 2, equipped with index 1,
                    // lands in slot 3; a sum past 3 throws IndexOutOfRangeException.
                    weapons[(int)comp.compType + index] = comp;
                    break;
                default:
                    throw new ArgumentException("Weapon " + weapon.name + " is not a BowWeapon");
            }
        }

        public override int IndexOf(LegacyWeapon weapon)
        {
            if (weapon is LegacyBowComponent comp)
            {
                // Reverses the arithmetic in Equip: slot 3 minus type value 2 gives index 1. For a
                // component that is not equipped, the result is -1 minus the type value.
                return CalculateIndex(weapon, comp.compType);
            }

            return 0;
        }

        public override LegacyWeapon GetWeapon<TComponent>(TComponent type, int index)
        {
            // Only BowComponentType selects a slot; any other enum type gives null.
            if (typeof(TComponent) != typeof(BowComponentType))
            {
                return null;
            }
            
            return weapons[(int)(object)type + index];
        }
    }
}
