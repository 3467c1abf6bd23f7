/*
 * Bow ability whose ammo cost comes from ability data, picking the upgraded or base cost by
 * isUpgraded, and whose weapon resource count is the avatar's ammo.
 */
using BeastBreaker.Resources;

namespace BeastBreaker.Player.Abilities
{
    public class LegacyBowAbility : LegacyPlayerAbility
    {
        public int ammoCost => GetAmmoCost();

        public int GetAmmoCost()
        {
            if (!isUpgraded)
            {
                return abilityData.baseAmmoCost;
            }
            else
            {
                return abilityData.upgradedAmmoCost;
            }
        }

        public override int GetWeaponResourceCount()
        {
            return targetAvatar.ammo;
        }
    }
}
