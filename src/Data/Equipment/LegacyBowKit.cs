/*
 * A large bow piece that supplies all four abilities at once.
 */
using System.Collections.Generic;
using BeastBreaker.Core;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Bow/Kit")]
    public class LegacyBowKit : LegacyBowWeapon
    {
        public LegacyAbilityData haftAbility;
        public LegacyAbilityData stringAbility;

        public LegacyAbilityData arrow1Ability;
        public LegacyAbilityData arrow2Ability;

        public override EquipmentSize size => EquipmentSize.Large;

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            yield return haftAbility;
            yield return stringAbility;
            yield return arrow1Ability;
            yield return arrow2Ability;
        }

        /// <summary>
        /// Slots line up with the GetAllAbilities order: the haft ability goes in 0, the string
        /// ability in 1, and both arrow abilities share slot 2.
        /// </summary>
        public override IEnumerable<int> GetAllSlots()
        {
            yield return 0;
            yield return 1;
            yield return 2;
            yield return 2;
        }

        /// <summary>
        /// Reports a conflict with any weapon passed in, including another kit.
        /// </summary>
        public override bool ConflictsWith(LegacyWeapon weapon) => true;
    }
}
