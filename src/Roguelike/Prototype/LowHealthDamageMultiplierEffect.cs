/*
 * Passive effect that multiplies the avatar's damage, by 2 by default, while its health resource's
 * percent is at or below healthThreshold. At battle start it builds a multiply modifier and
 * listens to health changes; each change adds the modifier on crossing down to the threshold and
 * removes it on rising above, stamping a notice if enabled. Battle end unsubscribes and removes
 * the modifier.
 */
using BeastBreaker.Battle;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    public class LowHealthDamageMultiplierEffect : PassiveEffect
    {
        [SerializeField] float damageMultiplier = 2.0f;
        [SerializeField] float healthThreshold = 0.25f;
        [SerializeField] bool announceOnAdd = true;
        [SerializeField] bool announceOnRemove = true;

        private AgnosticVariableModifier modifier;

        RunState runState => RoguelikeToolbox.I.gameState.runState;

        public override Task OnStartBattle()
        {
            // A new modifier is made each battle, and this same instance is what the Has checks
            // and OnEndBattle work with.
            modifier = AgnosticVariableModifier.Multiply(damageMultiplier, 0);
            FightManager.I.avatar.entity.health.onChangeAmount += OnHealthChanged;
            return Task.CompletedTask;
        }

        private Task OnHealthChanged(ResourceChangeRecord record)
        {
            // With the defaults, percent 0.25 adds the modifier and 0.26 removes it; the Has
            // checks stop a repeated add or remove while health stays on one side.
            if (record.resource.percent <= healthThreshold && !runState.avatar.damageModifiers.Has(modifier))
            {
                runState.avatar.damageModifiers.Add(modifier);
                Announce();
            }
            else if (record.resource.percent > healthThreshold && runState.avatar.damageModifiers.Has(modifier))
            {
                runState.avatar.damageModifiers.Remove(modifier);
                Announce(true);
            }
            return Task.CompletedTask;
        }

        public override Task OnEndBattle()
        {
            FightManager.I.avatar.entity.health.onChangeAmount -= OnHealthChanged;
            runState.avatar.damageModifiers.Remove(modifier);
            return Task.CompletedTask;
        }

        private void Announce(bool isRemoval = false)
        {
            // Each direction has its own switch; a disabled direction still applies or removes the
            // modifier, only without the stamp.
            if (isRemoval && !announceOnRemove || !isRemoval && !announceOnAdd)
            {
                return;
            }

            var avatar = FightManager.I.avatar;
            BBToolbox.I.stamps.Stamp((isRemoval? "-" : "+") + relic.displayName + "!",
                isRemoval ? Color.red : Color.white,
                avatar.transform.position,
                BBToolbox.I.visualSettings.damageStamp, bounds: FightManager.I.arena.bounds);
        }
    }
}
