/*
 * Asset type for hammer weapon parts: it reports WeaponType.Hammer and adds a slot field that
 * defaults to Shaft.
 */
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    [CreateAssetMenu(fileName = "NewHammerPart", menuName = "Beast Breaker/Roguelike/Prototype/Hammer Part")]
    public class HammerPartDefinition : WeaponPartDefinition<HammerAbility>
    {
        public override WeaponType weaponType => WeaponType.Hammer;

        [Header("Hammer")]
        public HammerPartSlot slot = HammerPartSlot.Shaft;
    }
}
