/*
 * Defines a single-ability hammer component whose slot index is its component type cast to int. It
 * clashes with kits, with overlapping parts and with components of the same type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Hammer/Component")]
    public class LegacyHammerComponent : LegacyHammerWeapon
    {
        public HammerComponentType compType;
        public LegacyAbilityData ability;

        public override EquipmentSize size => EquipmentSize.Small;

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            yield return ability;
        }

        public override IEnumerable<int> GetAllSlots()
        {
            // Because the enum value doubles as the slot index, reordering HammerComponentType
            // moves slots.
            yield return (int)compType;
        }

        public override bool ConflictsWith(LegacyWeapon weapon)
        {
            if (weapon is LegacyHammerKit)
            {
                return true;
            }
            else if (weapon is LegacyHammerPart otherPart)
            {
                // The check is handed to the part with the arguments swapped, so the
                // part-versus-component rule lives only in LegacyHammerPart.
                return otherPart.ConflictsWith(this);
            }
            else if (weapon is LegacyHammerComponent otherComp)
            {
                // Two components clash only when they would fill the same slot.
                return compType == otherComp.compType;
            }
            else
            {
                // Any other weapon counts as a conflict.
                return true;
            }
        }
    }
}
