/*
 * Tracks one avatar's equipment: the weapons owned and equipped for each weapon type, the armor
 * sets owned and worn, the snail charms, and sets that mark items as upgraded, rewarded or
 * completed. Calls that take any LegacyEquipment switch on its runtime type. Weapons go to the
 * per-type inventory lists and EquippedWeapons slot arrays, and armor goes to the armor list and
 * the worn set. Snail charms depend on the worn armor: changing armor empties them, and a charm is
 * added only while armor is worn and has a free slot. The copy constructor makes a snapshot whose
 * collections can change without touching the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Data.Equipment;
using UnityEngine;

namespace BeastBreaker.Data.AvatarEquipment
{
    public class AvatarEquipmentData
    {
        /// <summary>
        /// The field is readonly, so the reference is fixed, but callers can still add or remove
        /// types in the set directly as well as through UnlockWeapon.
        /// </summary>
        public readonly HashSet<WeaponType> unlockedWeapons;
        public WeaponType selectedWeapon { get; set; }

        /// <summary>
        /// This is null while no armor is worn, and its snailSlots caps equippedSnails.
        /// </summary>
        public LegacyArmorSetData equippedArmorSet { get; private set; }
        public List<SnailCharmData> equippedSnails { get; private set; }
        
        /// <summary>
        /// Holds one slot holder per weapon type, and the default constructor seeds all five types.
        /// Methods that use TryGetValue skip a missing type quietly, while IsEquipped,
        /// RemoveFromWeaponInventory and IsCurrentWeaponValid index the dictionary directly and
        /// would throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<WeaponType, EquippedWeapons> equippedWeapons;

        private readonly Dictionary<WeaponType, List<LegacyWeapon>> weaponInventory;
        private readonly List<LegacyArmorSetData> armorInventory;
        private readonly List<SnailCharmData> snailInventory;

        private readonly HashSet<LegacyEquipment> upgradedEquipment;
        private readonly HashSet<LegacyEquipment> rewardedEquipment;
        /// <summary>
        /// A weapon counts as new until it is added here, since IsWeaponNew is the negation of
        /// membership.
        /// </summary>
        private readonly HashSet<LegacyWeapon> completedWeapons;

        public AvatarEquipmentData()
        {
            unlockedWeapons = new HashSet<WeaponType>();
            armorInventory = new List<LegacyArmorSetData>();
            snailInventory = new List<SnailCharmData>();
            equippedSnails = new List<SnailCharmData>();
            upgradedEquipment = new HashSet<LegacyEquipment>();
            rewardedEquipment = new HashSet<LegacyEquipment>();
            completedWeapons = new HashSet<LegacyWeapon>();
            
            // Each type gets its own subclass because each lays out its slot array differently;
            // for example, bow parts take two slots and the spellbook has six.
            equippedWeapons = new Dictionary<WeaponType, EquippedWeapons>
                              {
                                  { WeaponType.Sword, new EquippedSwords() },
                                  { WeaponType.Bow, new EquippedBows() },
                                  { WeaponType.Hammer, new EquippedHammers() },
                                  { WeaponType.Dagger, new EquippedDaggers() },
                                  { WeaponType.Spellbook, new EquippedSpellbook() },
                              };

            // Each type starts with an empty list so that the TryGetValue in AddToWeaponInventory
            // succeeds for all five types.
            weaponInventory = new Dictionary<WeaponType, List<LegacyWeapon>>
                              {
                                  { WeaponType.Sword, new List<LegacyWeapon>() },
                                  { WeaponType.Bow, new List<LegacyWeapon>() },
                                  { WeaponType.Hammer, new List<LegacyWeapon>() },
                                  { WeaponType.Dagger, new List<LegacyWeapon>() },
                                  { WeaponType.Spellbook, new List<LegacyWeapon>() },
                              };
        }

        /// <summary>
        /// Copies every collection so the snapshot can be edited on its own. The equipment objects
        /// inside and the worn armor set are shared references, not duplicates.
        /// </summary>
        public AvatarEquipmentData(AvatarEquipmentData equipmentData)
        {
            selectedWeapon = equipmentData.selectedWeapon;
            equippedArmorSet = equipmentData.equippedArmorSet;
            equippedSnails = new List<SnailCharmData>(equipmentData.equippedSnails);

            unlockedWeapons = new HashSet<WeaponType>(equipmentData.unlockedWeapons);
            
            armorInventory = new List<LegacyArmorSetData>(equipmentData.armorInventory);
            snailInventory = new List<SnailCharmData>(equipmentData.snailInventory);

            upgradedEquipment = new HashSet<LegacyEquipment>(equipmentData.upgradedEquipment);
            rewardedEquipment = new HashSet<LegacyEquipment>(equipmentData.rewardedEquipment);
            completedWeapons = new HashSet<LegacyWeapon>(equipmentData.completedWeapons);

            equippedWeapons = new Dictionary<WeaponType, EquippedWeapons>();
            foreach (var kvp in equipmentData.equippedWeapons)
            {
                // Clone rebuilds the same subclass and copies its slot array, so equipping on the
                // copy leaves the source's slots alone.
                equippedWeapons.Add(kvp.Key, kvp.Value.Clone());
            }

            weaponInventory = new Dictionary<WeaponType, List<LegacyWeapon>>();
            foreach (var kvp in equipmentData.weaponInventory)
            {
                weaponInventory.Add(kvp.Key, new List<LegacyWeapon>(kvp.Value));
            }
        }

        public bool OwnsEquipment(LegacyEquipment equipment)
        {
            switch (equipment)
            {
                case LegacyWeapon weaponData:
                    // Searches the list of every type, not just the list for the weapon's own
                    // type.
                    return weaponInventory.Any(kvp => kvp.Value.Contains(weaponData));
                case LegacyArmorSetData armorSetData:
                    return armorInventory.Contains(armorSetData);
            }

            // Reached for any other type and for null, because type patterns never match null.
            throw new ArgumentException("Unsupported equipment type", nameof(equipment));
        }

        public void AddToInventory(LegacyEquipment equipment, bool rewarded = false)
        {
            switch (equipment)
            {
                case LegacyWeapon weaponData:
                    AddToWeaponInventory(weaponData);
                    break;
                case LegacyArmorSetData armorSetData:
                    AddToArmorInventory(armorSetData);
                    break;
                default:
                    throw new ArgumentException("Unsupported equipment type", nameof(equipment));
            }

            // The item is flagged only after a successful add; an unsupported type throws first
            // and leaves nothing flagged.
            if (rewarded)
            {
                rewardedEquipment.Add(equipment);
            }
        }

        public void RemoveFromInventory(LegacyEquipment equipment)
        {
            switch (equipment)
            {
                case LegacyWeapon weaponData:
                    // The helpers unequip the item before removing it, so nothing stays worn after
                    // it leaves the inventory.
                    RemoveFromWeaponInventory(weaponData);
                    break;
                case LegacyArmorSetData armorSetData:
                    RemoveFromArmorInventory(armorSetData);
                    break;
                default:
                    throw new ArgumentException("Unsupported equipment type", nameof(equipment));
            }
        }

        public bool IsEquipped(LegacyEquipment equipment)
        {
            switch (equipment)
            {
                case LegacyWeapon weaponData:
                    // Looks only in the slot array for the weapon's own type; a kit or part that
                    // occupies several slots still matches.
                    return equippedWeapons[weaponData.weaponType].IsEquipped(weaponData);
                case LegacyArmorSetData armorSetData:
                    // Compares by reference against the worn set, so the result is false for every
                    // set while none is worn.
                    return equippedArmorSet == armorSetData;
                default:
                    throw new ArgumentException("Unsupported equipment type", nameof(equipment));
            }
        }

        // Upgrades

        public void SetEquipmentUpgraded(LegacyEquipment equipment)
        {
            upgradedEquipment.Add(equipment);
        }

        public bool IsEquipmentUpgraded(LegacyEquipment equipment)
        {
            return upgradedEquipment.Contains(equipment);
        }

        /// <summary>
        /// Returns the set itself rather than a copy, so an enumeration in progress fails if the
        /// set changes.
        /// </summary>
        public IEnumerable<LegacyEquipment> GetAllUpgradedEquipment()
        {
            return upgradedEquipment;
        }
        
        
        // Rewards

        public void SetEquipmentRewarded(LegacyEquipment equipment)
        {
            rewardedEquipment.Add(equipment);
        }

        public IEnumerable<LegacyEquipment> GetAllRewardedEquipment()
        {
            return rewardedEquipment;
        }

        // Weapons

        public void EquipWeapon(LegacyWeapon weapon, int index)
        {
            if (equippedWeapons.TryGetValue(weapon.weaponType, out var equippedWeapon))
            {
                // What index means depends on the subclass. Bows and daggers add it to the
                // component type's position, the spellbook uses it as the slot directly, and
                // swords and hammers ignore it. Kits and parts ignore it in every subclass.
                equippedWeapon.Equip(weapon, index);
            }
        }

        public void UnequipWeapon(LegacyWeapon weapon)
        {
            if (equippedWeapons.TryGetValue(weapon.weaponType, out var equippedWeapon))
            {
                // Clears every slot that holds this weapon, so a kit that fills all slots is
                // removed in one call.
                equippedWeapon.Unequip(weapon);
            }
        }

        public void UnequipAllWeapons()
        {
            foreach (var kvp in equippedWeapons)
            {
                kvp.Value.UnequipAll();
            }
        }

        public int GetWeaponIndex(LegacyWeapon weapon)
        {
            EquippedWeapons equippedWeaponsOfType;
            if (!equippedWeapons.TryGetValue(weapon.weaponType, out equippedWeaponsOfType))
                return 0;

            return equippedWeaponsOfType.IndexOf(weapon);
        }

        public bool IsWeaponEquipped(LegacyWeapon weapon)
        {
            return equippedWeapons.TryGetValue(weapon.weaponType, out var equippedWeapon) && equippedWeapon.IsEquipped(weapon);
        }

        public void SetWeaponCompleted(LegacyWeapon weapon)
        {
            completedWeapons.Add(weapon);
        }

        public bool IsWeaponNew(LegacyWeapon weapon)
        {
            return !completedWeapons.Contains(weapon);
        }

        public IEnumerable<LegacyEquipment> GetAllCompletedWeapons()
        {
            return completedWeapons;
        }

        public void UnlockWeapon(WeaponType weaponType)
        {
            unlockedWeapons.Add(weaponType);
        }

        public bool IsWeaponUnlocked(WeaponType weaponType)
        {
            return unlockedWeapons.Contains(weaponType);
        }

        public IEnumerable<LegacyWeapon> GetEquippedWeapons(WeaponType weaponType)
        {
            if (!equippedWeapons.TryGetValue(weaponType, out var equipped))
                return null;

            return equipped.GetAllWeapons();
        }

        public List<EquippedWeaponSlot> GetEquippedSlots(WeaponType weaponType)
        {
            equippedWeapons.TryGetValue(weaponType, out var equipped);
            if (equipped != null)
                return equipped.GetEquippedSlots(this);
            return new List<EquippedWeaponSlot>();
        }

        public List<LegacyAbilityDataInstance> GetEquippedAbilities(WeaponType weaponType)
        {
            var abilities = new List<LegacyAbilityDataInstance>();
            foreach (var weapon in GetEquippedWeapons(weaponType))
            {
                // Uses GetAllAbilities, which takes no upgraded flag, unlike GetEquippedSlots. A
                // kit that fills four slots is visited once, because GetEquippedWeapons removes
                // repeats.
                foreach (var ability in weapon.GetAllAbilities())
                {
                    LegacyAbilityDataInstance instance = new LegacyAbilityDataInstance
                    {
                        data = ability,
                    };
                    abilities.Add(instance);
                }
            }

            return abilities;
        }

        public void AddToWeaponInventory(LegacyWeapon weapon)
        {
            // Skips a duplicate and a type with no list, so adding the same weapon twice keeps one
            // entry.
            if (weaponInventory.TryGetValue(weapon.weaponType, out var weapons) && !weapons.Contains(weapon))
            {
                weapons.Add(weapon);
            }
        }

        public void RemoveFromWeaponInventory(LegacyWeapon weapon)
        {
            if (weaponInventory.TryGetValue(weapon.weaponType, out var weapons))
            {
                // Unequips before removing so that the slot array never keeps a weapon the
                // inventory no longer holds.
                if(equippedWeapons[weapon.weaponType].IsEquipped(weapon))
                {
                    equippedWeapons[weapon.weaponType].Unequip(weapon);
                }

                weapons.Remove(weapon);
            }
        }

        /// <summary>
        /// This is an iterator, so the lookup runs only when the result is enumerated, and a type
        /// with no list yields nothing.
        /// </summary>
        public IEnumerable<LegacyWeapon> GetWeaponInventory(WeaponType weaponType)
        {
            if (weaponInventory.TryGetValue(weaponType, out var weapons))
            {
                foreach (var weapon in weapons)
                {
                    yield return weapon;
                }
            }
        }
        
        /// <summary>
        /// Builds a new list in the fixed type order Sword, Bow, Hammer, Dagger, Spellbook;
        /// changing that list does not touch the inventory.
        /// </summary>
        public List<LegacyWeapon> GetWeaponInventory()
        {
            var list = new List<LegacyWeapon>();

            list.AddRange(GetWeaponInventory(WeaponType.Sword));
            list.AddRange(GetWeaponInventory(WeaponType.Bow));
            list.AddRange(GetWeaponInventory(WeaponType.Hammer));
            list.AddRange(GetWeaponInventory(WeaponType.Dagger));
            list.AddRange(GetWeaponInventory(WeaponType.Spellbook));
            
            return list;
        }
        
        public bool IsCurrentWeaponValid()
        {
            // Indexes directly with selectedWeapon, which starts at the enum's default value.
            // IsComplete counts ability slot rows, and the count must equal 4.
            return equippedWeapons[selectedWeapon].IsComplete(this);
        }

        // Armor

        public void EquipArmor(LegacyArmorSetData armorSetData)
        {
            // The charms are cleared because their limit, snailSlots, belongs to the outgoing set.
            equippedSnails.Clear();

            equippedArmorSet = armorSetData;
        }

        public void UnequipArmor()
        {
            equippedSnails.Clear();

            equippedArmorSet = null;
        }

        public void EquipSnail(SnailCharmData snailCharmData)
        {
            if (equippedArmorSet == null)
                return;

            // A full set silently ignores the call: with snailSlots 2 and two charms worn, a third
            // call adds nothing.
            if (equippedSnails.Count < equippedArmorSet.snailSlots)
                equippedSnails.Add(snailCharmData);
        }

        public void UnequipSnail(SnailCharmData snailCharmData)
        {
            equippedSnails.Remove(snailCharmData);
        }

        public void AddToArmorInventory(LegacyArmorSetData armorSetData)
        {
            // The set is appended as is, without the membership check that weapons get.
            armorInventory.Add(armorSetData);
        }

        public void RemoveFromArmorInventory(LegacyArmorSetData armorSetData)
        {
            // If the set being removed is the one worn, the worn set is dropped first.
            if (equippedArmorSet == armorSetData)
            {
                equippedArmorSet = null;
            }

            armorInventory.Remove(armorSetData);
        }

        public void AddToSnailInventory(SnailCharmData snailCharmData)
        {
            snailInventory.Add(snailCharmData);
        }

        public void RemoveFromSnailInventory(SnailCharmData snailCharmData)
        {
            // List.Remove drops only the first match, so each call removes one worn copy.
            if (equippedSnails.Contains(snailCharmData))
            {
                equippedSnails.Remove(snailCharmData);
            }

            snailInventory.Remove(snailCharmData);
        }

        public IEnumerable<LegacyArmorSetData> GetArmorInventory()
        {
            // Returns the live list, so later changes here are visible through it.
            return armorInventory;
        }

        public IEnumerable<SnailCharmData> GetSnailInventory()
        {
            return snailInventory;
        }
    }
    
    /// <summary>
    /// Holds one row per equipped ability, built by EquippedWeapons.GetEquippedSlots.
    /// </summary>
    public class EquippedWeaponSlot
    {
        public int slot;
        /// <summary>
        /// Counts the earlier rows that share the same slot number; for example, two weapons that
        /// both report slot 1 get indexes 0 and 1.
        /// </summary>
        public int index;
        public LegacyWeapon weapon;
        /// <summary>
        /// This flag and isWeaponNew are copied from the owning AvatarEquipmentData when the row is
        /// built and are not kept in sync afterwards.
        /// </summary>
        public bool isWeaponUpgraded;
        public bool isWeaponNew;
        public LegacyAbilityDataInstance ability;
    }
}
