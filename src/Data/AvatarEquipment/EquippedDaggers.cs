/*
 * Lays out four dagger slots. A kit fills every slot, and a component takes the slot at its
 * component type's integer value plus the caller's index; any other item is rejected.
 */
using System;
using BeastBreaker.Data.Equipment;
using UnityEngine;

namespace BeastBreaker.Data.AvatarEquipment
{
    public class EquippedDaggers : EquippedWeapons
    {
        public EquippedDaggers() : base(4) { }

        public override void Equip(LegacyWeapon weapon, int index)
        {
            switch (weapon)
            {
                case LegacyDaggerKit kit:
                    for (int i = 0; i < weapons.Length; i++)
                        weapons[i] = kit;
                    break;
                case LegacyDaggerComponent comp:
                    // For example, type value 0 with index 1 lands in slot 1, and IndexOf
                    // subtracts the type value again to recover the 1.
                    weapons[(int)comp.compType + index] = comp;
                    break;
                default:
                    throw new ArgumentException("Weapon " + weapon.name + " is not a DaggerWeapon");
            }
        }

        public override int IndexOf(LegacyWeapon weapon)
        {
            if (weapon is LegacyDaggerComponent comp)
            {
                return CalculateIndex(weapon, comp.compType);
            }

            return 0;
        }

        public override LegacyWeapon GetWeapon<TComponent>(TComponent type, int index)
        {
            // Any enum type other than DaggerComponentType returns null instead of a slot.
            if (typeof(TComponent) != typeof(DaggerComponentType))
            {
                return null;
            }
            
            return weapons[(int)(object)type + index];
        }
    }
}
