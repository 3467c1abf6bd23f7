/*
 * Base for weapon assets. Subclasses supply their abilities and matching slot indices, in the same
 * order, and a conflict rule. This class resolves which single ability counts as upgraded and
 * builds ability instances flagged with it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BeastBreaker.Data.Equipment
{
    public abstract class LegacyWeapon : LegacyEquipment
    {
        public abstract WeaponType weaponType { get; }

        public Color weaponViewColor = Color.white;

        [HideInInspector]
        public string upgradedAbilityField;

        /// <summary>
        /// Caches the resolved upgraded ability and isn't serialized, so it is resolved again on
        /// first use after loading.
        /// </summary>
        private LegacyAbilityData upgradedAbility;

        public abstract IEnumerable<LegacyAbilityData> GetAllAbilities();

        public abstract IEnumerable<int> GetAllSlots();

        public LegacyAbilityData GetUpgradedAbility()
        {
            // A cached value wins, so later edits to upgradedAbilityField don't take effect until
            // the cache is empty.
            if (upgradedAbility != null)
            {
                return upgradedAbility;
            }
            else if (!string.IsNullOrEmpty(upgradedAbilityField))
            {
                // Reflection on the concrete type reads the field named in upgradedAbilityField.
                // The name must match a public instance field, for example "faceAbility" on
                // LegacyHammerKit.
                upgradedAbility = GetType().GetField(upgradedAbilityField).GetValue(this) as LegacyAbilityData;
                return upgradedAbility;
            }
            else
            {
                var allAbilities = GetAllAbilities().ToList();

                // With no field named, a weapon with exactly one ability uses that ability, as
                // single-ability components do.
                if (allAbilities.Count == 1)
                {
                    upgradedAbility = allAbilities[0];
                    return upgradedAbility;
                }
                else
                {
                    Debug.LogWarning($"Weapon {name} does not have an Upgraded Ability set!");
                }

                // A null result isn't cached, so every later call logs the warning again.
                return null;
            }
        }

        public List<LegacyAbilityDataInstance> GetAllAbilityInstances(bool isUpgraded)
        {
            var instances = new List<LegacyAbilityDataInstance>();

            foreach (var ability in GetAllAbilities())
            {
                instances.Add(new LegacyAbilityDataInstance()
                {
                    data = ability,
                    isUpgraded = isUpgraded && GetUpgradedAbility() == ability
                });
            }

            // Instances follow GetAllAbilities order, so they line up index-for-index with
            // GetAllSlots.
            return instances;
        }

        public abstract bool ConflictsWith(LegacyWeapon weapon);
    }
}
