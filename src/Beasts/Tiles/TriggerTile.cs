/*
 * One-shot tile modifier that listens to its part's entity events and fires when the chosen
 * condition happens. StartEvents captures the part's tile, entity and beast and subscribes the
 * four handlers, and StopEvents removes them. Each handler checks triggerCondition before calling
 * TriggerEvent. TriggerEvent skips the trigger while the beast's death animation has begun and
 * runs the custom callback when that event type is chosen. It then asks the part to remove this
 * modifier.
 */
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Records;
using System;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.Tiles
{
    public class TriggerTile : TileModifier
    {
        public TriggerCondition triggerCondition;
        public TriggerEventType triggerEvent;
        /// <summary>
        /// Invoked and awaited only when triggerEvent is CustomCallback.
        /// </summary>
        public Func<Task> callback;

        bool triggered;

        public Tile tile { get; private set; }
        public Entity entity { get; private set; }
        public Beast beast { get; private set; }

        protected override void StartEvents()
        {
            tile = beastPart.tile;
            entity = beastPart.entity;
            beast = beastPart.beast;
            // Reset here, so a modifier that is started again can fire again.
            triggered = false;
            entity.onImpacted += OnImpacted;
            entity.onAttacked += OnAttacked;
            entity.onDamaged += OnDamaged;
            entity.onDie += OnDie;
        }

        protected override void StopEvents()
        {
            // The carrier BeastBrain.AddTrigger destroys was never set on a part, so it has no events.
            if (entity is null) return;
            entity.onImpacted -= OnImpacted;
            entity.onAttacked -= OnAttacked;
            entity.onDamaged -= OnDamaged;
            entity.onDie -= OnDie;
        }

        async Task OnImpacted(ImpactRecord record)
        {
            if (triggerCondition == TriggerCondition.OnImpact)
            {
                await TriggerEvent();
            }
        }

        async Task OnAttacked(AttackRecord record)
        {
            if (triggerCondition == TriggerCondition.OnAttack)
            {
                await TriggerEvent();
            }
        }

        async Task OnDamaged(DamageRecord record)
        {
            // OnDamageDirectly fires only when the damage carries an impact record whose hit
            // entities include this entity.
            if (triggerCondition == TriggerCondition.OnDamage ||
                (triggerCondition == TriggerCondition.OnDamageDirectly && record.impact != null && record.impact.hitEntities.Contains(entity)))
            {
                await TriggerEvent();
            }
        }

        async Task OnDie(DeathRecord record)
        {
                if (triggerCondition == TriggerCondition.OnDeath)
            {
                await TriggerEvent();
            }
        }

        async Task TriggerEvent()
        {
            // If beast is dead, do not trigger event
            if (beast.deathEffect.hasBegunDeathAnimation)
            {
                return;
            }

            if (triggered)
            {
                return;
            }
            // Set before the await, so events raised while the callback runs stop at the check
            // above instead of firing a second time.
            triggered = true;

            if (triggerEvent == TriggerEventType.CustomCallback)
            {
                await callback();
            }

            // Removal comes after the callback completes; the triggered flag keeps a trigger to once per attach.
            beastPart.RemoveTileModifier(this);
        }
    }
}
