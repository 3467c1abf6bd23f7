/*
 * Defines a full hammer set carrying four abilities, one per piece. Its slots pair by position
 * with its abilities, and it clashes with every other weapon.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Hammer/Kit")]
    public class LegacyHammerKit : LegacyHammerWeapon
    {
        public LegacyAbilityData shaftAbility;
        public LegacyAbilityData gripAbility;
        public LegacyAbilityData faceAbility;
        public LegacyAbilityData spikeAbility;

        public override EquipmentSize size => EquipmentSize.Large;

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            yield return shaftAbility;
            yield return gripAbility;
            yield return faceAbility;
            yield return spikeAbility;
        }

        public override IEnumerable<int> GetAllSlots()
        {
            // Shaft, grip, face and spike map to slots 0 to 3, in the same order GetAllAbilities
            // yields them.
            yield return 0;
            yield return 1;
            yield return 2;
            yield return 3;
        }

        public override bool ConflictsWith(LegacyWeapon weapon)
        {
            // A kit occupies all four hammer slots, so nothing can join it.
            return true;
        }
    }
}
