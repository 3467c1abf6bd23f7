/*
 * Lays out six spellbook slots: a kit fills all six, and a component goes exactly at the caller's
 * index.
 */
using System;
using BeastBreaker.Data.Equipment;
using UnityEngine;

namespace BeastBreaker.Data.AvatarEquipment
{
    public class EquippedSpellbook : EquippedWeapons
    {
        private const int MaxIndex = 6;
        
        public EquippedSpellbook() : base(MaxIndex) { }

        public override void Equip(LegacyWeapon weapon, int index)
        {
            switch (weapon)
            {
                case LegacySpellbookKit kit:
                    for (int i = 0; i < weapons.Length; i++)
                        weapons[i] = kit;
                    break;
                case LegacySpellbookComponent part:
                    // There is no offset by type, since index is the slot itself, so 0 to 5 are
                    // valid.
                    weapons[index] = part;
                    break;
                default:
                    throw new ArgumentException("Weapon " + weapon.name + " is not a SpellbookWeapon");
            }
        }

        public override int IndexOf(LegacyWeapon weapon)
        {
            // A plain position lookup, which gives -1 when the weapon is not equipped.
            return Array.IndexOf(weapons, weapon);
        }

        public override LegacyWeapon GetWeapon<TComponent>(TComponent type, int index)
        {
            // Reads by index only; unlike the other subclasses, this one does not check the enum
            // type argument.
            return weapons[index];
        }
    }
}
