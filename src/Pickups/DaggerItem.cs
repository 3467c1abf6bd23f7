/*
 * A pickup that can be pinned to an entity and, once collected, gives the avatar charge or health
 * and can show an ability's name. OnAttachToObject records the parent entity and listens for its
 * death. Either that death or a pickup runs Detach, which fires onDetach, stops listening and
 * unparents the item. Collecting queues a suck-toward task on the avatar, and OnSuckedUp then
 * applies the bonuses and fires onPickup last.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Pickups
{
    public class DaggerItem : Pickup
    {
        public bool canOnlyPickupIfNotFullCharge;
        public int chargeBonusOnPickup;
        
        public bool canOnlyPickupIfNotFullHealth;
        public int healthBonusOnPickup;
        public bool healthBonusCanGoOverMax;
        
        public ConsumableDefinition consumableOnPickup;
        public Ability ability { get; set; }
        
        public AsyncCallback onPickup = new AsyncCallback();
        public AsyncCallback<Entity> onAttach = new AsyncCallback<Entity>();
        public AsyncCallback<Entity> onDetach = new AsyncCallback<Entity>();

        private Entity parent;
        private float lastWarning;

        protected override async Task OnPickup(Entity entity)
        {
            // An attached dagger is unhooked first, so the parent's death handler no longer refers
            // to a collected item.
            if (parent != null)
            {
                await Detach();
            }
            
            FightManager.I.avatar.AddShootTask(SuckTowards(entity.transform));
        }

        /// <summary>
        /// Each flag blocks pickup only while the matching avatar stat is at its maximum; with both
        /// flags off the item can always be collected.
        /// </summary>
        protected override bool CanPickup()
        {
            if (canOnlyPickupIfNotFullCharge && FightManager.I.avatar.charge.isAtMax)
            {
                return false;
            }

            if (canOnlyPickupIfNotFullHealth && FightManager.I.avatar.entity.health.isAtMax)
            {
                return false;
            }

            return true;
        }

        protected override async Task OnSuckedUp()
        {
            // Only positive bonuses apply; zero or a negative value skips both the stamp and the
            // gain.
            if (chargeBonusOnPickup > 0)
            {
                var stampPosition = transform.position;
                BBToolbox.I.stamps.Stamp($"+{chargeBonusOnPickup} Charge", "1DBFD2".HexToColor(), stampPosition, BBToolbox.I.visualSettings.genericStamp, null, null, FightManager.I.arena.bounds);
                await FightManager.I.avatar.charge.Gain(chargeBonusOnPickup, false);
            }

            if (healthBonusOnPickup > 0)
            {
                // The second argument passes healthBonusCanGoOverMax through, where the charge
                // gain above always passes false.
                await FightManager.I.avatar.entity.health.Gain(healthBonusOnPickup, healthBonusCanGoOverMax);
            }

            if (ability != null)
            {
                BBToolbox.I.stamps.Stamp("+" + ability.displayName, Color.green, transform.position, BBToolbox.I.visualSettings.genericStamp, null, null, FightManager.I.arena.bounds);
            }

            await onPickup.Invoke();
        }

        public async Task OnAttachToObject(Entity entity)
        {
            // parent must be set before the death handler is subscribed, because Detach reads it
            // both to fire onDetach and to unsubscribe.
            parent = entity;
            parent.onDie += OnParentDied;
            await onAttach.Invoke(parent);
        }

        private async Task OnParentDied(DeathRecord record)
        {
            await Detach();
        }

        private async Task Detach()
        {
            // onDetach receives the parent before the death handler is removed.
            await onDetach.Invoke(parent);
            parent.onDie -= OnParentDied;

            // Unity's overloaded null check skips unparenting when this object has already been
            // destroyed.
            if (gameObject != null)
            {
                transform.SetParent(null);
            }
        }
    }
}
