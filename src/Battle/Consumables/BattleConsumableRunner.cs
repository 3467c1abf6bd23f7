/*
 * Extends the battle ability runner by fetching the ConsumableAbility component from the same
 * GameObject once the base class has finished its own Awake setup.
 */
using BeastBreaker.Battle.Essences;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Consumables {
    public class BattleConsumableRunner : BattleAbilityRunner {
        private ConsumableAbility consumableAbility;
        
        protected override void Awake() {
            base.Awake();
            consumableAbility = GetComponent<ConsumableAbility>();
        }
    }
}
