/*
 * Fixes the weapon type for every bow piece.
 */
namespace BeastBreaker.Data.Equipment
{
    public abstract class LegacyBowWeapon : LegacyWeapon
    {
        public override WeaponType weaponType => WeaponType.Bow;
    }
}
