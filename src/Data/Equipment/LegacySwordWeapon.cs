/*
 * Sets the weapon type for sword-and-shield pieces and holds one conflict rule shared by kits,
 * parts and components. A kit on either side always clashes. Otherwise a local helper judges the
 * pair from the first argument's point of view and is run in both orders, so the result doesn't
 * depend on which piece asks.
 */
namespace BeastBreaker.Data.Equipment
{
    public abstract class LegacySwordWeapon : LegacyWeapon
    {
        public override WeaponType weaponType => WeaponType.Sword;

        public override bool ConflictsWith(LegacyWeapon weapon)
        {
            // Handles the case where a is a part, and a pair of two components, which conflicts
            // only when both are the same component type.
            bool Compare(LegacyWeapon a, LegacyWeapon b)
            {
                // A part clashes with a part of the same kind, and with a component that lands in
                // its own half.
                if (a is LegacySwordShieldPart partA)
                {
                    if (b is LegacySwordShieldPart partB)
                    {
                        return partA.partType == partB.partType;
                    }
                    else if (b is LegacySwordShieldComponent compB)
                    {
                        switch (partA.partType)
                        {
                            case LegacySwordShieldPart.PartType.Sword:
                                // For example, a Sword part against a Hilt component returns true
                                // here. Against a Plate component it breaks out and falls through
                                // to false.
                                if (compB.compType == SwordComponentType.Blade || compB.compType == SwordComponentType.Hilt)
                                {
                                    return true;
                                }
                                break;

                            case LegacySwordShieldPart.PartType.Shield:
                                if (compB.compType == SwordComponentType.Plate || compB.compType == SwordComponentType.Boss)
                                {
                                    return true;
                                }
                                break;
                        }
                    }
                }
                else if (a is LegacySwordShieldComponent compA && b is LegacySwordShieldComponent otherComp)
                {
                    return compA.compType == otherComp.compType;
                }

                // Every pairing not matched above returns false. That includes a component tested
                // as a against a part, which the reversed call covers.
                return false;
            }

            if (this is LegacySwordShieldKit || weapon is LegacySwordShieldKit)
            {
                return true;
            }
            else
            {
                // A weapon of another type matches no branch in either order, so this returns
                // false for it. The reversed call is what catches a component tested against a
                // part.
                return Compare(this, weapon) || Compare(weapon, this);
            }
        }

    }
}
