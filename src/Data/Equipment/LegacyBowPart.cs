/*
 * Defines a bow piece asset that is either the bow or the quiver, each carrying two abilities. It
 * reports which slot indices those abilities fill and decides which other weapons can't be
 * equipped alongside it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Bow/Part")]
    public class LegacyBowPart : LegacyBowWeapon
    {
        public enum PartType
        {
            Bow = 0,
            Quiver = 1,
        }

        public PartType partType;

        [Tooltip("Haft / Arrow1")]
        [FormerlySerializedAs("haftStringAbility")]
        public LegacyAbilityData ability1;

        [Tooltip("String / Arrow2")]
        [FormerlySerializedAs("quiverArrowAbility")]
        public LegacyAbilityData ability2;

        public override EquipmentSize size => EquipmentSize.Medium;

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            yield return ability1;
            yield return ability2;
        }

        public override IEnumerable<int> GetAllSlots()
        {
            // Slots pair by position with GetAllAbilities: a Bow part fills slots 0 and 1, while a
            // Quiver part puts both of its abilities in slot 2.
            switch (partType)
            {
                case PartType.Bow:
                    yield return 0;
                    yield return 1;
                    break;

                case PartType.Quiver:
                    yield return 2;
                    yield return 2;
                    break;
            }
        }

        public override bool ConflictsWith(LegacyWeapon weapon)
        {
            // A kit covers every bow slot, so it always clashes with a part.
            if (weapon is LegacyBowKit)
            {
                return true;
            }
            else if (weapon is LegacyBowPart otherPart)
            {
                // Two parts clash only when both are bows or both are quivers.
                return partType == otherPart.partType;
            }
            else if (weapon is LegacyBowComponent otherComp)
            {
                // A Bow part clashes with Bow or String components, and a Quiver part only with
                // Arrow components; every other pairing returns false.
                return (partType == PartType.Bow && (otherComp.compType == BowComponentType.Bow || otherComp.compType == BowComponentType.String)) ||
                       (partType == PartType.Quiver && otherComp.compType == BowComponentType.Arrow);
            }
            else
            {
                // Any other weapon, including one of another weapon type, counts as a conflict.
                return true;
            }
        }
    }

}
