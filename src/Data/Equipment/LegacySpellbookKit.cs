/*
 * Defines a full spellbook holding six abilities in an array sized to match its six slots, which
 * pair by index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Spellbook/Kit")]
    public class LegacySpellbookKit : LegacySpellbookWeapon
    {
        public override EquipmentSize size => EquipmentSize.Large;

        public LegacyAbilityData[] abilities = new LegacyAbilityData[6];

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            return abilities;
        }

        public override IEnumerable<int> GetAllSlots()
        {
            // The first two abilities take slots 0 and 1, and the remaining four all share slot 2.
            yield return 0;
            yield return 1;
            yield return 2;
            yield return 2;
            yield return 2;
            yield return 2;
        }
    }
}
