/*
 * Hammer ability that always uses inertia and reports its inertia amount as its resource count.
 */
using BeastBreaker.Battle.Abilities;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public class HammerAbility : WeaponPartAbility<HammerPart>
    {
        public override bool usesInertia => true;
        public override int weaponResourceCount => inertia.amount;

    }
}
