/*
 * Bonus tile that, once resolved, gives the avatar's entity a fixed amount of block, five by
 * default, then reports the trigger.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    public class BonusBlockModifier : BaseBonusModifier
    {
        [SerializeField] private int amount = 5;
        
        protected override async Task OnDamaged(DamageRecord record)
        {
            if (isResolved) return;
            await base.OnDamaged(record);
            
            // Unlike the ammo and charge bonuses, this label appears before the block is granted.
            BBToolbox.I.stamps.Stamp(
                $"+{amount} Block!",
                Color.white,
                transform.position,
                BBToolbox.I.visualSettings.genericStamp,
                bounds: FightManager.I.arena.bounds
            );
            
            await FightManager.I.avatar.entity.block.Gain(amount);
            
            await RegisterTrigger(record);
        }
    }
}
