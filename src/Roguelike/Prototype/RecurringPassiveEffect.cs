/*
 * Base for relic effects that run OnTrigger in response to a chosen battle event. OnStartBattle
 * either fires once for StartBattle or subscribes a handler to the matching event on the fight
 * manager, the beast or the avatar's projectile, and OnEndBattle unsubscribes the same handler, so
 * both must see the same trigger value. Each handler filters its event and calls TriggerEffect,
 * which fires on every event or only every count events, using the relic's currentValue as the
 * counter. Subclasses override OnTrigger.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Records;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Battle.TileModifiers;

namespace BeastBreaker.Roguelike.Prototype
{
    public abstract class RecurringPassiveEffect : PassiveEffect
    {
        public enum Trigger
        {
            /// <summary>
            /// None matches no case in OnStartBattle, so nothing is subscribed and the effect never
            /// fires.
            /// </summary>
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

        public enum BounceTarget
        {
            /// <summary>
            /// Filters Bounce events by what the impact hit; Anything accepts every impact.
            /// </summary>
            Anything,
            Beast,
            Core,
            Scale,
            Arena,
        }

        public enum Behavior
        {
            EveryTime,
            OnCount
        }

        public Trigger trigger;
       /// <summary>
       /// bounceTarget is read only for the Bounce trigger.
       /// </summary>
       [ShowIfEnum("trigger", nameof(Trigger.Bounce))] 
       public BounceTarget bounceTarget;
        public Behavior behavior;
        /// <summary>
        /// count is read only with OnCount, where it is compared for equality with the relic
        /// counter after each increment.
        /// </summary>
        [ShowIfEnum("behavior", nameof(Behavior.OnCount))]
        public int count = 10;
        public bool announceOnTrigger;
        
        public override async Task OnStartBattle()
        {
            switch (trigger)
            {
                case Trigger.StartBattle:
                    // StartBattle fires once here and leaves nothing subscribed, which is why
                    // OnEndBattle has an empty case for it.
                    await TriggerEffect();
                    break;
                case Trigger.StartTurn:
                    FightManager.I.onPlayerTurnStart += TriggerEffect;
                    break;
                // Both break triggers share one handler; OnBreak tells them apart by the trigger
                // value and the kind of broken entity.
                case Trigger.BreakScale:
                case Trigger.BreakCore:
                    FightManager.I.beast.onBreakableBreak += OnBreak;
                    break;
                case Trigger.TriggerBonus:
                    FightManager.I.beast.onBonusTileTriggered += OnBonusTrigger;
                    break;
                case Trigger.Step:
                    FightManager.I.avatar.projectile.onTakeStep += OnStep;
                    break;
                case Trigger.Bounce:
                    UnityEngine.Debug.Log("Adding bounce event");
                    FightManager.I.avatar.projectile.onImpact += OnBounce;
                    break;
                case Trigger.RegrowScale:
                    FightManager.I.beast.onScaleRegrow += OnScaleRegrow;
                    break;
            }
        }

        public override async Task OnEndBattle()
        {
            switch (trigger)
            {
                case Trigger.StartBattle:
                    break;
                case Trigger.StartTurn:
                    FightManager.I.onPlayerTurnStart -= TriggerEffect;
                    break;
                case Trigger.BreakScale:
                case Trigger.BreakCore:
                    FightManager.I.beast.onBreakableBreak -= OnBreak;
                    break;
                case Trigger.TriggerBonus:
                    FightManager.I.beast.onBonusTileTriggered -= OnBonusTrigger;
                    break;
                case Trigger.Step:
                    FightManager.I.avatar.projectile.onTakeStep -= OnStep;
                    break;
                case Trigger.Bounce:
                    FightManager.I.avatar.projectile.onImpact -= OnBounce;
                    break;
                case Trigger.RegrowScale:
                    FightManager.I.beast.onScaleRegrow -= OnScaleRegrow;
                    break;
            }
        }

        /// <summary>
        /// These adapters ignore their event arguments; each event counts as one trigger.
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

        private async Task OnBreak(DeathRecord death)
        {
            // A scale break counts only under BreakScale and a core break only under BreakCore;
            // every other break is ignored.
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
            // Each target checks one flag of the impact record, so a single bounce counts at most
            // once.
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
                    if (impact.didHitScale)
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
            // With announceOnTrigger off, the effect still fires but no stamp is shown.
            if (!announceOnTrigger)
            {
                return;
            }

            var avatar = FightManager.I.avatar;

            BBToolbox.I.stamps.Stamp(relic.displayName + "!",
                UnityEngine.Color.white,
                avatar.transform.position,
                BBToolbox.I.visualSettings.damageStamp, bounds: FightManager.I.arena.bounds);
        }

        private async Task TriggerEffect()
        {
            switch (behavior)
            {
                case Behavior.EveryTime:
                    Announce();
                    await OnTrigger();
                    break;
                case Behavior.OnCount:
                    // With count = 10, the ninth event leaves currentValue at 9 and does nothing;
                    // the tenth makes it 10, fires the effect and resets to 0, so it fires on
                    // every tenth event.
                    await relic.currentValue.Gain(1);

                    if (relic.currentValue == count)
                    {
                        Announce();
                        await OnTrigger();
                        // The reset comes after OnTrigger finishes, so the counter still reads
                        // count while the effect runs.
                        await relic.currentValue.SetAmount(0);
                    }
                    break;
            }
        }

        /// <summary>
        /// The default does nothing; subclasses put the actual effect here.
        /// </summary>
        public virtual async Task OnTrigger()
        {
        }
    }
}
