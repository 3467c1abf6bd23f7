/*
 * Asset data for a bow part: the weapon type is fixed to Bow, and an inspector-editable slot,
 * defaulting to Haft, is the value BowPart reports as its slot.
 */
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    [CreateAssetMenu(fileName = "NewBowPart", menuName = "Beast Breaker/Roguelike/Prototype/Bow Part")]
    public class BowPartDefinition : WeaponPartDefinition<BowAbility>
    {
        public override WeaponType weaponType => WeaponType.Bow;
        
        [Header("Bow")]
        public BowPartSlot slot = BowPartSlot.Haft;
    }
}
