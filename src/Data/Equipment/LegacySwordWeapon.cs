namespace BeastBreaker.Data.Equipment
{
    public abstract class LegacySwordWeapon : LegacyWeapon
    {
        public override WeaponType weaponType => WeaponType.Sword;

        /// <summary>
        /// Either side being a kit always conflicts; otherwise the check runs in both orders so the
        /// result does not depend on which item is asked.
        /// </summary>
        public override bool ConflictsWith(LegacyWeapon weapon)
        {
            // Only handles the case where a is a part; a pair of two components falls through to
            // false and so never conflicts.
            bool Compare(LegacyWeapon a, LegacyWeapon b)
            {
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
                                // A Sword part already covers the Blade and Hilt components.
                                if (compB.compType == SwordComponentType.Blade || compB.compType == SwordComponentType.Hilt)
                                {
                                    return true;
                                }
                                break;

                            case LegacySwordShieldPart.PartType.Shield:
                                // A Shield part already covers the Plate and Boss components.
                                if (compB.compType == SwordComponentType.Plate || compB.compType == SwordComponentType.Boss)
                                {
                                    return true;
                                }
                                break;
                        }
                    }
                }

                return false;
            }

            // Any pairing with a non-sword weapon reaches Compare and returns false, so it does
            // not conflict.
            if (this is LegacySwordShieldKit || weapon is LegacySwordShieldKit)
            {
                return true;
            }
            else
            {
                return Compare(this, weapon) || Compare(weapon, this);
            }
        }

    }
}
