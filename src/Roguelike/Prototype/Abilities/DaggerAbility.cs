/*
 * Dagger ability with a knife count set in the inspector. Any positive count means it uses knives,
 * the same count is its maximum, and its resource count is the current knife amount.
 */
using BeastBreaker.Battle.Abilities;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public class DaggerAbility : WeaponPartAbility<DaggerPart>
    {
        [SerializeField]
        private int _knifeCount;
        [SerializeField]
        private bool _usesAllKnivesAtOnce;
        
        public override bool usesKnives => _knifeCount > 0;
        public override bool usesAllKnivesAtOnce => _usesAllKnivesAtOnce;
        
        public override int maxKnifeCount => _knifeCount;
        public override int weaponResourceCount => knives.amount;
    }
}
