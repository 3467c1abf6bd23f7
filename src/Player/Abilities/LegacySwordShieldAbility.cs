/*
 * Sword-and-shield ability reporting the avatar's actions as its weapon resource, used as the
 * WeaponResource repeat count.
 */
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;

namespace BeastBreaker.Player.Abilities
{
    public class LegacySwordShieldAbility : LegacyPlayerAbility
    {
        public override int GetWeaponResourceCount()
        {
            return targetAvatar.actions;
        }
    }
}
