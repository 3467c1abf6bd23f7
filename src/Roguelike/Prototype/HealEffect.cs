/*
 * Recurring passive effect that, each time its trigger fires, shows a white "+N health!" stamp at
 * the avatar within the arena bounds and then adds amount (default 5) to the avatar's health.
 */
using BeastBreaker.Battle;
using BeastBreaker.Player;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    public class HealEffect : RecurringPassiveEffect
    {
        [SerializeField] private int amount = 5;

        public override async Task OnTrigger()
        {
            var avatar = FightManager.I.avatar;
            BBToolbox.I.stamps.Stamp($"+{amount} health!", Color.white, avatar.transform.position,
                BBToolbox.I.visualSettings.damageStamp, bounds: FightManager.I.arena.bounds);
            await avatar.entity.health.Gain(amount);
        }
    }
}
