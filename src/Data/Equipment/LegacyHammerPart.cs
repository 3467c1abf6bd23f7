/*
 * Defines a hammer piece asset that is either the head or the haft, each carrying two abilities.
 * It reports which slot indices those abilities fill and decides which other weapons can't be
 * equipped alongside it. LegacyHammerComponent passes its part checks to this class.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Hammer/Part")]
    public class LegacyHammerPart : LegacyHammerWeapon
    {
        public enum PartType
        {
            Head = 0,
            Haft = 1,
        }

        public PartType partType;

        [Tooltip("Shaft / Face")]
        [FormerlySerializedAs("shaftGripAbility")]
        public LegacyAbilityData ability1;

        [Tooltip("Grip / Spike")]
        [FormerlySerializedAs("faceSpikeAbility")]
        public LegacyAbilityData ability2;

        public override EquipmentSize size => EquipmentSize.Medium;

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            yield return ability1;
            yield return ability2;
        }

        public override IEnumerable<int> GetAllSlots()
        {
            // Slots pair by position with GetAllAbilities: a Head part takes slots 2 and 3, and a
            // Haft part takes slots 0 and 1.
            switch (partType)
            {
                case PartType.Head:
                    yield return 2;
                    yield return 3;
                    break;

                case PartType.Haft:
                    yield return 0;
                    yield return 1;
                    break;
            }
        }

        public override bool ConflictsWith(LegacyWeapon weapon)
        {
            if (weapon is LegacyHammerKit)
            {
                // A kit covers every hammer slot, so it always clashes with a part.
                return true;
            }
            else if (weapon is LegacyHammerPart otherPart)
            {
                // Two parts clash only when both are heads or both are hafts.
                return partType == otherPart.partType;
            }
            else if (weapon is LegacyHammerComponent otherComp)
            {
                // A part clashes with any component in its own slots. For example, a Haft part
                // against a Grip component returns true, but against a Face component it returns
                // false.
                return (partType == PartType.Head && (otherComp.compType == HammerComponentType.Face || otherComp.compType == HammerComponentType.Spike)) ||
                       (partType == PartType.Haft && (otherComp.compType == HammerComponentType.Shaft || otherComp.compType == HammerComponentType.Grip));
            }
            else
            {
                // Any other weapon, including one of another weapon type, counts as a conflict.
                return true;
            }
        }
    }

}
