/*
 * Bow ability with an ammo cost set in the inspector; any positive cost means it uses ammo, and
 * its resource count is the current ammo amount.
 */
using BeastBreaker.Battle.Abilities;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public class BowAbility : WeaponPartAbility<BowPart>
    {
        [SerializeField]
        private int _ammoCost;
        public override bool usesAmmo => _ammoCost > 0;
        public override int baseAmmoCost => _ammoCost;
        public override int weaponResourceCount => ammoCost.amount;
    }
}
