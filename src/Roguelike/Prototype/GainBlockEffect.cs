/*
 * Recurring passive effect that, each time its trigger fires, shows a white "+N block!" stamp at
 * the avatar within the arena bounds and then adds amount (default 5) to the avatar's block.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Player;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    public class GainBlockEffect : RecurringPassiveEffect
    {
        [SerializeField] private int amount = 5;

        public override async Task OnTrigger()
        {
            var avatar = FightManager.I.avatar;
            BBToolbox.I.stamps.Stamp($"+{amount} block!", Color.white, avatar.transform.position,
                BBToolbox.I.visualSettings.damageStamp, bounds: FightManager.I.arena.bounds);
            await avatar.entity.block.Gain(amount);
        }
    }
}
