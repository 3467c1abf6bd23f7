/*
 * Legacy ability events hold a back-reference to their ability and expose no-op hooks for
 * listeners, cleanup and projectile add and remove; the generic form collects child components of
 * type T as its effects, initializes those that are ability effects with itself, and forwards
 * Cleanup to them.
 */
using System;
using UnityEngine;

namespace BeastBreaker.Player.Abilities
{
    public abstract class LegacyPlayerAbilityEvent : MonoBehaviour
    {
        public LegacyPlayerAbility ability { get; private set; }

        public abstract Type eventInterfaceType { get; }

        public virtual void Initialize(LegacyPlayerAbility ability)
        {
            this.ability = ability;
        }

        public virtual void Cleanup()
        {
        }

        public virtual void StartListeners()
        {
        }

        public virtual void StopListeners()
        {
        }

        public virtual void OnProjectileAdded(Projectile projectile)
        {
        }

        public virtual void OnProjectileRemoved(Projectile projectile)
        {
        }

    }

    public abstract class LegacyPlayerAbilityEvent<T> : LegacyPlayerAbilityEvent
    {
        protected T[] effects;

        /// <summary>
        /// IsParentValid on effects compares against this type.
        /// </summary>
        public override System.Type eventInterfaceType => typeof(T);

        public override void Initialize(LegacyPlayerAbility ability)
        {
            base.Initialize(ability);
            // GetComponentsInChildren also includes components on this same object.
            effects = GetComponentsInChildren<T>();

            foreach (var effect in effects)
            {
                if (effect is LegacyPlayerAbilityEffect abilityEffect)
                {
                    abilityEffect.Initialize(this);
                }
            }
        }

        public override void Cleanup()
        {
            // Only effects deriving from LegacyPlayerAbilityEffect are cleaned up; other T
            // components are skipped.
            foreach (var effect in effects)
            {
                if (effect is LegacyPlayerAbilityEffect abilityEffect)
                {
                    abilityEffect.Cleanup();
                }
            }
        }
    }
}
