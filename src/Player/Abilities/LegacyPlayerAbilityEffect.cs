/*
 * Base for effects under a legacy ability event: Initialize stores the parent event and this
 * object's condition components, and DealDamage attacks one or many entities then reports the
 * damage to the ability.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Records;
using BeastBreaker.Tiles;
using UnityEngine;

namespace BeastBreaker.Player.Abilities
{
    public abstract class LegacyPlayerAbilityEffect : MonoBehaviour
    {
        public enum ConditionMode
        {
            All,
            Any
        }

        public ConditionMode conditionMode = ConditionMode.All;

        protected LegacyPlayerAbilityEvent parentEvent;

        // Conditions
        private LegacyPlayerAbilityEffectCondition[] conditions;

        protected LegacyPlayerAbility ability => null;

        public void Initialize(LegacyPlayerAbilityEvent abilityEvent)
        {
            parentEvent = abilityEvent;
            conditions = GetComponents<LegacyPlayerAbilityEffectCondition>();
        }

        public virtual void Cleanup()
        {
        }

        protected async Task DealDamage(int damage, Projectile projectile, ImpactRecord impact, Entity entity,
            DamageFlavor flavor = DamageFlavor.Normal)
        {
            await entity.AttackAndDamage(damage, projectile.entity, impact, false, flavor);
            await ability.OnDealtDamage(damage, projectile, impact);
        }

        protected async Task DealDamage(int damage, Projectile projectile, ImpactRecord impact,
            System.Collections.Generic.List<Entity> targetEntities, DamageFlavor flavor = DamageFlavor.Normal)
        {
            // All targets are damaged concurrently and the task ends when every one finishes; an
            // empty list completes at once.
            await Task.WhenAll(targetEntities.Select(entity => DealDamage(damage, projectile, impact, entity, flavor)));
        }

        public bool IsParentValid()
        {
            // Valid only when the nearest event up the hierarchy exists and its generic type T is
            // a type this effect implements or extends.
            var parentEvent = GetComponentInParent<LegacyPlayerAbilityEvent>();
            return parentEvent != null && parentEvent.eventInterfaceType.IsInstanceOfType(this);
        }
    }
}
