/*
 * Adds condition buildup (anger, scar, stun or weaken) to the fight's beast and shows a floating
 * stamp for each application. Execute picks where the stamp appears from the impact. With no
 * impact it uses the target avatar's position. With one hit it uses the impact position. Otherwise
 * each hit entity's tile centre gets its own stamp and its own buildup call, and these run
 * concurrently. TriggerBuildUp works out the amount and the label, then always forwards the
 * buildup to the beast, even when the stamp is skipped.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;
using static BeastBreaker.Player.Abilities.Effects.BuildupConditionEffect;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class BuildupConditionEffect : UniversalBattleAbilityEffect
    {
        /// <summary>
        /// Fixed reads buildupAmountFixed; LevelRelative scales the beast's level by
        /// buildupAmountRelative.
        /// </summary>
        public enum AmountMode { Fixed, LevelRelative }

        public BeastConditionType conditionType;

        public AmountMode amountMode;
        public AbilityVariableReference buildupAmountFixed;
        /// <summary>
        /// Multiplier used only in LevelRelative mode; the product is floored.
        /// </summary>
        public float buildupAmountRelative = 1f;

        protected override async Task Execute(PlayerAbilityTrigger trigger, Projectile projectile = null, ImpactRecord impact = null, MovePath path = null, AreaOfEffect aoe = null, int stepCount = 0)
        {
            // Without an impact, for example from a non-projectile trigger, the stamp is placed on
            // the target avatar.
            if (impact == null)
            {
                await TriggerBuildUp(targetAvatar.transform.position);
            }
            else if (impact.hitEntities.Count == 1)
            {
                await TriggerBuildUp(impact.pos);
            }
            else
            {
                // Reached for two or more hits and also for zero hits; with zero hits the task
                // list is empty and no buildup is applied at all. Every hit entity must carry a
                // Tile component.
                List<Task> buildTasks = new();
                foreach (Entity entity in impact.hitEntities)
                {
                    buildTasks.Add(TriggerBuildUp(entity.GetComponent<Tile>().GetCenter()));
                }
                await Task.WhenAll(buildTasks);
            }
        }

        private async Task TriggerBuildUp(Vector2 stampPosition)
        {
            int buildupAmount = 0;

            switch (amountMode)
            {
                case AmountMode.Fixed:
                    buildupAmount = buildupAmountFixed.currentValue;
                    break;
                case AmountMode.LevelRelative:
                    // Example: beast level 7 with a multiplier of 1.5 gives 10.5, which floors to
                    // 10.
                    buildupAmount = Mathf.FloorToInt(VoSingleton<FightManager>.I.beast.stats.level * buildupAmountRelative);
                    break;
            }

            bool alreadyMaxConditionBuildup = false;
            // The label stays "Unknown" for any condition type not handled below, and the maxed
            // flag then stays false.
            string stampString = "Unknown";

            switch (conditionType)
            {
                case BeastConditionType.Anger:
                    stampString = "Taunt";
                    alreadyMaxConditionBuildup = VoSingleton<FightManager>.I.beast.isAngry;
                    break;
                case BeastConditionType.Scar:
                    stampString = "Scar";
                    alreadyMaxConditionBuildup = VoSingleton<FightManager>.I.beast.isScarred;
                    break;
                case BeastConditionType.Stun:
                    stampString = "Stun";
                    alreadyMaxConditionBuildup = VoSingleton<FightManager>.I.beast.isStunned;
                    break;
                case BeastConditionType.Weaken:
                    stampString = "Drain";
                    alreadyMaxConditionBuildup = VoSingleton<FightManager>.I.beast.isWeakened;
                    break;
            }

            // The stamp is suppressed once the beast already shows the condition, but the buildup
            // call below still runs.
            if(alreadyMaxConditionBuildup == false)
            {
                BBToolbox.I.stamps.Stamp($"+{buildupAmount} {stampString}", "C61D6B".HexToColor(), stampPosition, BBToolbox.I.visualSettings.genericStamp, bounds: VoSingleton<FightManager>.I.arena.bounds);
            }

            // Runs in both cases, so the beast's own AddConditionBuildup decides what happens when
            // the condition is already active.
            await VoSingleton<FightManager>.I.beast.AddConditionBuildup(conditionType, buildupAmount);
        }
    }
}
