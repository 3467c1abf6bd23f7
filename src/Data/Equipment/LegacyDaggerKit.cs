/*
 * Defines a full dagger set carrying four abilities, one per piece. Its slots pair by position
 * with its abilities, and it clashes with every other weapon.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Dagger/Kit")]
    public class LegacyDaggerKit : LegacyDaggerWeapon
    {
        public LegacyAbilityData daggerAbility;
        public LegacyAbilityData beltAbility;
        public LegacyAbilityData knife1Ability;
        public LegacyAbilityData knife2Ability;

        public override EquipmentSize size => EquipmentSize.Large;

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            yield return daggerAbility;
            yield return beltAbility;
            yield return knife1Ability;
            yield return knife2Ability;
        }

        public override IEnumerable<int> GetAllSlots()
        {
            // Dagger and belt take slots 0 and 1, and both knives share slot 2, matching the two
            // knife components that may coexist.
            yield return 0;
            yield return 1;
            yield return 2;
            yield return 2;
        }

        public override bool ConflictsWith(LegacyWeapon weapon)
        {
            // A kit occupies every dagger slot, so nothing can join it.
            return true;
        }
    }
}
