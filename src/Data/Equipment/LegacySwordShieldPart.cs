/*
 * Defines a sword-and-shield piece that is either the sword or the shield, each carrying two
 * abilities. Its slots pair by position with those abilities, and its conflicts are decided in
 * LegacySwordWeapon.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Sword and Shield/Part")]
    public class LegacySwordShieldPart : LegacySwordWeapon
    {
        public enum PartType
        {
            Sword = 0,
            Shield = 1,
        }

        public PartType partType;

        public LegacyAbilityData bladePlateAbility;

        public LegacyAbilityData hiltBossAbility;

        public override EquipmentSize size => EquipmentSize.Medium;

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            yield return bladePlateAbility;
            yield return hiltBossAbility;
        }

        public override IEnumerable<int> GetAllSlots()
        {
            // A Sword part takes slots 0 and 1, and a Shield part takes slots 2 and 3.
            switch (partType)
            {
                case PartType.Sword:
                    yield return 0;
                    yield return 1;
                    break;

                case PartType.Shield:
                    yield return 2;
                    yield return 3;
                    break;
            }
        }

    }

}
