/*
 * Sword ability bound to a SwordPart through the typed weapon-part base class.
 */
using System;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public class SwordAbility : WeaponPartAbility<SwordPart>
    {
        public override int weaponResourceCount => throw new NotImplementedException();
    }
}
