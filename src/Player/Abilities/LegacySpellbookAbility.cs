/*
 * Spellbook ability reporting the avatar's charge as its weapon resource, which WeaponResource
 * repeat mode spawns as projectile count.
 */
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;

namespace BeastBreaker.Player.Abilities
{
    public class LegacySpellbookAbility : LegacyPlayerAbility
    {
        public override int GetWeaponResourceCount()
        {
            return targetAvatar.charge;
        }
    }
}
