/*
 * Serves as the base for the per-type slot arrays. Subclasses choose the array length and decide
 * in Equip which slots an item fills, while this class handles lookup, removal, copying and
 * turning the equipped items into ability rows. A kit or part may fill several slots, so queries
 * go through GetAllWeapons, which reports each item once. GetEquippedSlots pairs each item's
 * abilities with its slot numbers, and IsComplete and AvatarEquipmentData.IsCurrentWeaponValid
 * both rely on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Data.Equipment;

namespace BeastBreaker.Data.AvatarEquipment
{
    public abstract class EquippedWeapons
    {
        /// <summary>
        /// Holds references, not copies. A null entry means an empty slot, and one item may appear
        /// in several entries.
        /// </summary>
        protected readonly LegacyWeapon[] weapons;

        protected EquippedWeapons(int weaponTypeCount)
        {
            weapons = new LegacyWeapon[weaponTypeCount];
        }

        public abstract void Equip(LegacyWeapon weapon, int index);
        public abstract int IndexOf(LegacyWeapon weapon);
        public abstract LegacyWeapon GetWeapon<TComponent>(TComponent type, int index) where TComponent : struct, Enum;

        public bool IsEquipped(LegacyWeapon weapon)
        {
            for (int i = 0; i < weapons.Length; i++)
            {
                // Stops at the first slot that holds the item.
                if (weapons[i] == weapon)
                    return true;
            }

            return false;
        }

        public void Unequip(LegacyWeapon weapon)
        {
            for (int i = 0; i < weapons.Length; i++)
            {
                // Keeps scanning after a match so that multi-slot kits and parts are cleared from
                // every entry.
                if (weapons[i] == weapon)
                    weapons[i] = null;
            }
        }

        public void UnequipAll()
        {
            for (int i = 0; i < weapons.Length; i++)
            {
                weapons[i] = null;
            }
        }

        public IEnumerable<LegacyWeapon> GetAllWeapons()
        {
            // Calling Distinct before filtering removes the repeats that multi-slot items create.
            // The query is lazy, so it reflects the array at the time it is enumerated.
            return weapons.Distinct().Where(weapon => weapon != null);
        }

        protected int CalculateIndex<T>(LegacyWeapon weapon, T type) where T : struct, Enum
        {
            // Array.IndexOf finds the first matching slot, so if the same component sits in two
            // slots, the lower one decides.
            return Array.IndexOf(weapons, weapon) - (int)(object)type;
        }

        public EquippedWeapons Clone()
        {
            // Needs a public parameterless constructor on the subclass, which each subclass shown
            // has; the copy shares the weapon objects.
            EquippedWeapons copy = (EquippedWeapons)Activator.CreateInstance(GetType());
            for (int i = 0; i < weapons.Length; i++)
            {
                copy.weapons[i] = weapons[i];
            }

            return copy;
        }

        public List<EquippedWeaponSlot> GetEquippedSlots(AvatarEquipmentData equipmentData)
        {
            List<EquippedWeaponSlot> list = new List<EquippedWeaponSlot>();
            
            var allWeapons = GetAllWeapons();
            Dictionary<int, int> index = new Dictionary<int, int>();

            foreach (var weapon in allWeapons)
            {
                var isUpgraded = equipmentData.IsEquipmentUpgraded(weapon);
                var isNew = equipmentData.IsWeaponNew(weapon);
                // The upgraded flag decides which ability instances the weapon returns.
                List<LegacyAbilityDataInstance> abilities = weapon.GetAllAbilityInstances(isUpgraded);
                
                var slots = weapon.GetAllSlots().ToArray();
                // Ability i is paired with slot i, so the weapon must report at least as many
                // slots as abilities, or slots[i] throws IndexOutOfRangeException.
                for (int i = 0; i < abilities.Count; i++)
                {
                    if (!index.ContainsKey(slots[i]))
                    {
                        index[slots[i]] = 0;
                    }

                    EquippedWeaponSlot slot = new EquippedWeaponSlot
                                              {
                                                  slot = slots[i],
                                                  index = index[slots[i]],
                                                  ability = abilities[i],
                                                  weapon = weapon,
                                                  isWeaponUpgraded = isUpgraded,
                                                  isWeaponNew = isNew,
                                              };
                    list.Add(slot);
                    
                    // The counter is kept per slot number across all weapons; see
                    // EquippedWeaponSlot.index.
                    index[slots[i]]++;
                }
            }
            
            return list;
        }

        public virtual bool IsComplete(AvatarEquipmentData equipmentData)
        {
            // Complete means exactly four ability rows in total, not four filled array entries, so
            // a kit with four abilities passes on its own.
            return GetEquippedSlots(equipmentData).Count == 4;
        }
    }
}
