/*
 * Sets the weapon type for every spellbook piece and makes each one clash with any other weapon.
 */
namespace BeastBreaker.Data.Equipment
{
    public abstract class LegacySpellbookWeapon : LegacyWeapon
    {
        public override WeaponType weaponType => WeaponType.Spellbook;

        public override bool ConflictsWith(LegacyWeapon weapon)
        {
            return true;
        }
    }
}
