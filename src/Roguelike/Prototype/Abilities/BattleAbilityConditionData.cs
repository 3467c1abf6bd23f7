/*
 * Immutable bundle of context handed to ability conditions: the ability that fired plus an
 * optional projectile, impact, movement path and damage record, each left null when the triggering
 * situation has none.
 */
using BeastBreaker.Abilities;
using BeastBreaker.Player;
using BeastBreaker.Records;

namespace BeastBreaker.Roguelike.Prototype.Abilities{
    public struct BattleAbilityConditionData {
        public readonly Ability ability;
        public readonly Projectile projectile;
        public readonly ImpactRecord impact;
        public readonly MovePath movePath;
        public readonly DamageRecord damage;
        /// <summary>
        /// Only the ability is required; every other piece of context defaults to null.
        /// </summary>
        public BattleAbilityConditionData(Ability ability, Projectile projectile = null, ImpactRecord impact = null, MovePath movePath = null, DamageRecord damage = null) {
            this.ability = ability;
            this.projectile = projectile;
            this.impact = impact;
            this.movePath = movePath;
            this.damage = damage;
        }
    }
}
