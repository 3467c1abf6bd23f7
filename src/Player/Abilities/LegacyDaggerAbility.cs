/*
 * Dagger ability that tracks a knife count as a Resource sized from ability data, reports that
 * count as its weapon resource, and raises pickup, attach and detach callbacks. Any projectile
 * carrying a DaggerItem is rejected with an exception on registration, and on unregistration when
 * it has no shooter.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Pickups;
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Player.Abilities
{
    public class LegacyDaggerAbility : LegacyPlayerAbility
    {
        // Components
        [Header("Dagger")]
        public bool usesAllCount;

        public bool hasCount => baseCount > 0;
        public Resource count { get; set; }

        /// <summary>
        /// Chooses the upgraded knife count when isUpgraded is set, else the base count; hasCount
        /// is true only when the result is above zero.
        /// </summary>
        public int baseCount
        {
            get
            {
                if (!isUpgraded)
                {
                    return abilityData.baseKnifeCount;
                }
                else
                {
                    return abilityData.upgradedKnifeCount;
                }
            }
        }

        // Async Callbacks
        public AsyncCallback onDaggerPickup = new AsyncCallback();
        public AsyncCallback<Entity> onDaggerAttach = new AsyncCallback<Entity>();
        public AsyncCallback<Entity> onDaggerDetach = new AsyncCallback<Entity>();

        // Methods
        public override void Initialize(Avatar avatar, bool isUpgraded,
            Data.LegacyAbilityVariableData variableData)
        {
            // Base initialization must run first: it sets isUpgraded, which baseCount reads to
            // size the new count, so an upgraded dagger starts with upgradedKnifeCount.
            base.Initialize(avatar, isUpgraded, variableData);
            count = new Resource(baseCount);
        }

        public override int GetWeaponResourceCount()
        {
            return count;
        }

        protected override void RegisterProjectileEvents(Projectile projectile)
        {
            base.RegisterProjectileEvents(projectile);

            // Base registration has already hooked the child events and the impact handler by the
            // time this check throws.
            if (projectile.TryGetComponent(out DaggerItem item))
            {
                throw new Exception("DaggerItems use the new ability system, whereas LegacyDaggerAbility references the old ability system");
            }
        }

        protected override void UnregisterProjectileEvents(Projectile projectile)
        {
            base.UnregisterProjectileEvents(projectile);

            // Don't unset this dagger's ability if it was picked up by the player & reused
            if (projectile.shooter == null && projectile.TryGetComponent(out DaggerItem item))
            {
                throw new Exception("DaggerItems use the new ability system, whereas LegacyDaggerAbility references the old ability system");
            }
        }

        // Events
        async Task OnDaggerPickup()
        {
            // The knife is added back to the count before listeners hear of the pickup, so they
            // see the updated value.
            await count.Gain(1);
            await onDaggerPickup.Invoke();
        }

        async Task OnDaggerAttach(Entity entity)
        {
            await onDaggerAttach.Invoke(entity);
        }

        async Task OnDaggerDetach(Entity entity)
        {
            await onDaggerDetach.Invoke(entity);
        }
    }
}
