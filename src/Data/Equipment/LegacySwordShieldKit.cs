/*
 * Defines a full sword-and-shield set carrying four abilities, one per piece. Its slots pair by
 * position with its abilities. LegacySwordWeapon makes it clash with any other sword piece.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Sword and Shield/Kit")]
    public class LegacySwordShieldKit : LegacySwordWeapon
    {
        public LegacyAbilityData hiltAbility;
        public LegacyAbilityData bladeAbility;
        public LegacyAbilityData plateAbility;
        public LegacyAbilityData bossAbility;

        public override EquipmentSize size => EquipmentSize.Large;

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            yield return hiltAbility;
            yield return bladeAbility;
            yield return plateAbility;
            yield return bossAbility;
        }

        public override IEnumerable<int> GetAllSlots()
        {
            // Hilt, blade, plate and boss map to slots 0 to 3, in the same order GetAllAbilities
            // yields them.
            yield return 0;
            yield return 1;
            yield return 2;
            yield return 3;
        }
    }
}
