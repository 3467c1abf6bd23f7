/*
 * Asset type for sword weapon parts: it reports WeaponType.Sword and adds a slot field that
 * defaults to Hilt.
 */
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    [CreateAssetMenu(fileName = "NewSwordPart", menuName = "Beast Breaker/Roguelike/Prototype/Sword Part")]
    public class SwordPartDefinition : WeaponPartDefinition<SwordAbility>
    {
        public override WeaponType weaponType => WeaponType.Sword;

        [Header("Sword")]
        public SwordPartSlot slot = SwordPartSlot.Hilt;
    }
}
