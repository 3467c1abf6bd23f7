/*
 * Fixes the weapon type for every dagger piece.
 */
namespace BeastBreaker.Data.Equipment
{
    public abstract class LegacyDaggerWeapon : LegacyWeapon
    {
        public override WeaponType weaponType => WeaponType.Dagger;
    }
}
