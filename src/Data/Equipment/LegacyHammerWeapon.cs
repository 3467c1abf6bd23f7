/*
 * Fixes the weapon type for every hammer piece.
 */
namespace BeastBreaker.Data.Equipment
{
    public abstract class LegacyHammerWeapon : LegacyWeapon
    {
        public override WeaponType weaponType => WeaponType.Hammer;
    }
}
