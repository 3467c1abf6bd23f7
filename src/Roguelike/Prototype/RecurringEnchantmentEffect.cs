/*
 * Runs a subclass's OnTrigger in response to one chosen battle event, either on every event or
 * once per count events. At battle start it either fires at once or subscribes a handler to the
 * matching FightManager, beast or projectile event. At battle end it removes the same handler, so
 * trigger must not change between the two calls. Every handler funnels into TriggerEffect, which
 * applies the behavior rule, can stamp the relic's name near the avatar, and awaits OnTrigger. The
 * OnCount tally lives in the relic's currentValue, so the relic must be set before events arrive.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.Roguelike.Prototype
{
    public abstract class RecurringEnchantmentEffect : EnchantmentEffect
    {
        
        public Trigger trigger;
        /// <summary>
        /// bounceTarget is read only by OnBounce, which is subscribed only for the Bounce trigger.
        /// </summary>
        [ShowIfEnum("trigger", nameof(Trigger.Bounce))]
        public BounceTarget bounceTarget;
        public Behavior behavior;
        [ShowIfEnum("behavior", nameof(Behavior.OnCount))]
        public int count = 10;
        public bool announceOnTrigger;

        public override async Task OnStartBattle()
        {
            switch (trigger)
            {
                // Fires once right away, so there is nothing to unsubscribe at battle end.
                case Trigger.StartBattle:
                    await TriggerEffect();
                    break;
                case Trigger.StartTurn:
                    VoSingleton<FightManager>.I.onPlayerTurnStart += TriggerEffect;
                    break;
                // Both break triggers share the OnBreak handler, which filters by the kind of
                // entity that broke.
                case Trigger.BreakScale:
                case Trigger.BreakCore:
                    VoSingleton<FightManager>.I.beast.onBreakableBreak += OnBreak;
                    break;
                case Trigger.TriggerBonus:
                    VoSingleton<FightManager>.I.beast.onBonusTileTriggered += OnBonusTrigger;
                    break;
                case Trigger.Step:
                    VoSingleton<FightManager>.I.avatar.projectile.onTakeStep += OnStep;
                    break;
                case Trigger.Bounce:
                    Debug.Log("Adding bounce event");
                    VoSingleton<FightManager>.I.avatar.projectile.onImpact += OnBounce;
                    break;
                case Trigger.RegrowScale:
                    VoSingleton<FightManager>.I.beast.onScaleRegrow += OnScaleRegrow;
                    break;
                
                // None is the enum's default value, so an effect whose trigger is never set throws
                // here at battle start.
                default:
                    throw new System.NotImplementedException();
            }
        }

        public override async Task OnEndBattle()
        {
            switch (trigger)
            {
                case Trigger.StartBattle:
                    break;
                case Trigger.StartTurn:
                    VoSingleton<FightManager>.I.onPlayerTurnStart -= TriggerEffect;
                    break;
                case Trigger.BreakScale:
                case Trigger.BreakCore:
                    VoSingleton<FightManager>.I.beast.onBreakableBreak -= OnBreak;
                    break;
                case Trigger.TriggerBonus:
                    VoSingleton<FightManager>.I.beast.onBonusTileTriggered -= OnBonusTrigger;
                    break;
                case Trigger.Step:
                    VoSingleton<FightManager>.I.avatar.projectile.onTakeStep -= OnStep;
                    break;
                case Trigger.Bounce:
                    VoSingleton<FightManager>.I.avatar.projectile.onImpact -= OnBounce;
                    break;
                case Trigger.RegrowScale:
                    VoSingleton<FightManager>.I.beast.onScaleRegrow -= OnScaleRegrow;
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// These adapters ignore the event arguments and just run the shared trigger logic.
        /// </summary>
        private async Task OnBonusTrigger(BeastBreakable bb, TileModifier tm)
        {
            await TriggerEffect();
        }
        
        private async Task OnStep(Projectile p, int i, MovePath mp)
        {
            await TriggerEffect();
        }

        private async Task OnScaleRegrow(BeastScale scale)
        {
            await TriggerEffect();
        }

        /// <summary>
        /// A scale break counts only for BreakScale and a core break only for BreakCore; other
        /// breaks are ignored.
        /// </summary>
        private async Task OnBreak(DeathRecord death)
        {
            if (death.targetEntity.isBeastScale && trigger == Trigger.BreakScale)
            {
                await TriggerEffect();
            }
            else if (death.targetEntity.isBeastCore && trigger == Trigger.BreakCore)
            {
                await TriggerEffect();
            }
        }

        public async Task OnBounce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            // Filters bounces by what the impact hit; a value outside these cases triggers
            // nothing.
            switch (bounceTarget)
            {
                case BounceTarget.Anything:
                    await TriggerEffect();
                    break;
                case BounceTarget.Beast:
                    if (impact.didHitBeast)
                    {
                        await TriggerEffect();
                    }
                    break;
                case BounceTarget.Core:
                    if (impact.didHitCore)
                    {
                        await TriggerEffect();
                    }
                    break;
                case BounceTarget.Scale:
                    if(impact.didHitScale)
                    {
                        await TriggerEffect();
                    }
                    break;
                case BounceTarget.Arena:
                    if (impact.didHitArena)
                    {
                        await TriggerEffect();
                    }
                    break;
            }
        }

        private void Announce()
        {
            if (!announceOnTrigger)
            {
                return;   
            }
            var avatar = VoSingleton<FightManager>.I.avatar;
            // Shows the relic's display name with an exclamation mark at the avatar's position,
            // and passes the arena bounds to the stamp call.
            BBToolbox.I.stamps.Stamp(relic.displayName + "!", Color.white, avatar.transform.position, BBToolbox.I.visualSettings.damageStamp,bounds: VoSingleton<FightManager>.I.arena.bounds);
        }
        
        private async Task TriggerEffect()
        {
            switch (behavior)
            {
                // Every event fires the effect, and no tally is kept.
                case Behavior.EveryTime:
                    Announce();
                    await OnTrigger();
                    break;
                case Behavior.OnCount:
                    // Raises the tally before the check, so the event that reaches count is the
                    // one that fires.
                    await relic.currentValue.Gain();
                    if (relic.currentValue == count)
                    {
                        Announce();
                        await OnTrigger();
                        // The reset happens only after OnTrigger finishes, so counting restarts
                        // from zero for the next cycle.
                        await relic.currentValue.SetAmount(0);
                    }
                    break;
            }
        }

        /// <summary>
        /// Does nothing and completes at once by default; subclasses put the actual effect here.
        /// </summary>
        public virtual async Task OnTrigger(){}
        
        public enum Trigger
        {
            None,
            StartBattle,
            StartTurn,
            BreakScale,
            BreakCore,
            TriggerBonus,
            Step,
            RegrowScale,
            Bounce,
        }

        public enum Behavior { EveryTime, OnCount }

        public enum BounceTarget
        {
            Anything,
            Beast,
            Core,
            Scale,
            Arena
        }
    }
}
