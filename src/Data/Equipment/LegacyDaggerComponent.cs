/*
 * Defines a single-ability dagger component whose slot index is its component type cast to int. It
 * clashes with kits and with same-type components, except knives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Dagger/Component")]
    public class LegacyDaggerComponent : LegacyDaggerWeapon
    {
        public DaggerComponentType compType;
        public LegacyAbilityData ability;

        public override EquipmentSize size => EquipmentSize.Small;

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            yield return ability;
        }

        public override IEnumerable<int> GetAllSlots()
        {
            // The enum value doubles as the slot index, so the order of DaggerComponentType must
            // match the slot layout.
            yield return (int)compType;
        }

        public override bool ConflictsWith(LegacyWeapon weapon)
        {
            if (weapon is LegacyDaggerKit)
            {
                return true;
            }
            else if (weapon is LegacyDaggerComponent otherComp)
            {
                // Knives may stack because the kit reserves two slots for knives; any other
                // repeated type clashes.
                return compType == otherComp.compType && compType != DaggerComponentType.Knife;
            }
            else
            {
                // Any other weapon counts as a conflict.
                return true;
            }
        }
    }
}
