/*
 * Defines a single-ability sword-and-shield component whose slot index is its component type cast
 * to int. Its conflict rules are inherited from LegacySwordWeapon.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Sword and Shield/Component")]
    public class LegacySwordShieldComponent : LegacySwordWeapon
    {
        public SwordComponentType compType;
        public LegacyAbilityData ability;

        public override EquipmentSize size => EquipmentSize.Small;

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            yield return ability;
        }

        public override IEnumerable<int> GetAllSlots()
        {
            // Because the enum value doubles as the slot index, reordering SwordComponentType
            // moves slots.
            yield return (int)compType;
        }
    }
}
