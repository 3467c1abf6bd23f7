/*
 * Asset type for dagger weapon parts: it reports WeaponType.Dagger and adds a slot field,
 * defaulting to DaggerPartSlot.Dagger, on top of the shared part definition fields.
 */
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    [CreateAssetMenu(fileName = "NewDaggerPart", menuName = "Beast Breaker/Roguelike/Prototype/Dagger Part")]
    public class DaggerPartDefinition : WeaponPartDefinition<DaggerAbility>
    {
        public override WeaponType weaponType => WeaponType.Dagger;

        [Header("Dagger")]
        public DaggerPartSlot slot = DaggerPartSlot.Dagger;
    }
}
