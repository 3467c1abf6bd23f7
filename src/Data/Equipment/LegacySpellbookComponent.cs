/*
 * Defines a spellbook component holding one ability in slot 0. Its conflict rule comes from
 * LegacySpellbookWeapon, so it can never be combined with another weapon.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Spellbook/Component")]
    public class LegacySpellbookComponent : LegacySpellbookWeapon
    {
        public LegacyAbilityData ability;

        public override EquipmentSize size => EquipmentSize.Small;

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            yield return ability;
        }

        public override IEnumerable<int> GetAllSlots()
        {
            yield return 0;
        }
    }
}
