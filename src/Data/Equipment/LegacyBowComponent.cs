/*
 * A small bow piece with one ability in one slot, where the slot number is the integer value of
 * its component type. Its conflict rule decides which other bow pieces it can be fitted alongside.
 */
using System.Collections.Generic;
using BeastBreaker.Core;
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.Serialization;

namespace BeastBreaker.Data.Equipment
{
    [CreateAssetMenu(menuName = "Beast Breaker/Equipment/Bow/Component")]
    public class LegacyBowComponent : LegacyBowWeapon
    {

        public BowComponentType compType;
        public LegacyAbilityData ability;

        public override EquipmentSize size => EquipmentSize.Small;

        public override IEnumerable<LegacyAbilityData> GetAllAbilities()
        {
            yield return ability;
        }

        public override IEnumerable<int> GetAllSlots()
        {
            yield return (int)compType;
        }

        /// <summary>
        /// Any kit conflicts. Against a part, the part's own rule decides. Two components clash
        /// only when they share a type other than Arrow, so two Arrow components never conflict.
        /// Any other weapon counts as a conflict.
        /// </summary>
        public override bool ConflictsWith(LegacyWeapon weapon) =>
            weapon switch
            {
                LegacyBowKit => true,
                LegacyBowPart bp => bp.ConflictsWith(this),
                LegacyBowComponent bc => bc.compType == compType && compType != BowComponentType.Arrow,
                _ => true
            };
    }
}
