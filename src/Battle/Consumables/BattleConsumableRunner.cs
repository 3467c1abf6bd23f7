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

        /// <summary>
        /// Each finished ability spends one use of the consumable; the loss runs without being
        /// awaited.
        /// </summary>
        protected override void OnAvatarAbilityEnd(Ability ability) {
            base.OnAvatarAbilityEnd(ability);
            AsyncUtils.FireAndForget(() => consumableAbility.consumable.uses.Lose(1));
        }
    }
}
