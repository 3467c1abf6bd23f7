/*
 * Holds weapons by passing 4 to the base constructor. Equip fills the first empty slot, IndexOf
 * answers 0 for any weapon, and GetWeapon uses its type argument as the slot number.
 */
using BeastBreaker.Data.Equipment;

namespace BeastBreaker.Data.AvatarEquipment {
    public class GenericEquippedWeapons : EquippedWeapons {
        public GenericEquippedWeapons() : base(4) { }

        public override void Equip(LegacyWeapon weapon, int index) {
            // The index argument is ignored. When no slot is null, the weapon is not stored.
            for (int i = 0; i < weapons.Length; i++) {
                if (weapons[i] == null) {
                    weapons[i] = weapon;
                    break;
                }
            }
        }

        public override int IndexOf(LegacyWeapon weapon) {
            return 0;
        }

        public override LegacyWeapon GetWeapon<TComponent>(TComponent type, int index) {
            // The value is boxed and unboxed to int, so TComponent must be int or an int-backed
            // enum, or the cast throws; index is unused.
            return weapons[(int)(object)type];
        }
    }
}
