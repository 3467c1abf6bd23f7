/*
 * Base for ability effects that sit under a battle ability event. Each effect gates itself with
 * the condition components on its own GameObject, combined by conditionMode, and offers damage
 * helpers. The helpers roll a critical hit, build an attack on the target, and report both the
 * attack and the resulting damage back to the runner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities.Conditions;
using UnityEngine;
namespace BeastBreaker.Roguelike.Prototype.Abilities{
    public abstract class BattleAbilityEffect : BattleAbilityNode {
        public enum ConditionMode { All, Any }
        public ConditionMode conditionMode;
        private BattleAbilityCondition[] conditions;
        public virtual void Cleanup() { }
        
        protected override void Awake()
        {
            base.Awake();
            // Only components on this same GameObject are gathered, so conditions on child objects
            // do not gate this effect.
            conditions = GetComponents<BattleAbilityCondition>();
        }
        public bool CheckConditions(BattleAbilityConditionData conditionData) {
            // With no conditions the effect always passes, whichever mode is set.
            if (conditions.Length == 0) {
                return true;
            }

            return conditionMode switch {
                ConditionMode.All => conditions.All(x => x.CheckCondition(conditionData)),
                ConditionMode.Any => conditions.Any(x => x.CheckCondition(conditionData)),
                _ => throw new NotImplementedException()
            };
        }
        protected async Task DealDamage(int damage, Projectile projectile, ImpactRecord impact, Entity entity, DamageFlavor flavor = DamageFlavor.Normal) {
            Entity sourceEntity = projectile != null ? projectile.entity : null;
            // The roll uses the run's avatar state and the target avatar's criticalHitChance,
            // which the log line treats as a percentage.
            var isCritical = avatarState.RandomChance(targetAvatar.criticalHitChance);
            Debug.Log($"Critical hit ({targetAvatar.criticalHitChance}%): {isCritical}");
            AttackRecord attack = await entity.Attack(damage, sourceEntity, impact, flavor: flavor, isCriticalHit: isCritical);
            // Order matters: the runner hears of the attack before entity.Damage resolves it, and
            // then hears of the damage record.
            await runner.OnPerformedAttack(attack);
            DamageRecord damageRecord = await entity.Damage(attack);
            await runner.OnDealtDamage(damageRecord);
        }
        protected async Task DealDamage(int damage, Projectile projectile, ImpactRecord impact, List<Entity> targetEntities, DamageFlavor flavor = DamageFlavor.Normal) {
            // All targets are hit concurrently, and the task finishes once every target's damage
            // sequence has finished.
            await Task.WhenAll(targetEntities.Select(entity => DealDamage(damage, projectile, impact, entity, flavor)));
        }

        public bool IsParentValid(){
            if(this is UniversalBattleAbilityEffect) return true;
            var parentEvent = GetComponentInParent<BattleAbilityEvent>();
            // Any effect that is not universal is valid only under an event whose interface type
            // it implements.
            return parentEvent != null && parentEvent.eventInterfaceType.IsInstanceOfType(this);
        }
    }
}
