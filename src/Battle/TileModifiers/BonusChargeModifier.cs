/*
 * Bonus tile that, once resolved, gives the avatar a fixed amount of charge, ten by default. It
 * then stamps a cyan label at the tile and reports the trigger.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    public class BonusChargeModifier : BaseBonusModifier
    {
        [SerializeField] private int amount = 10;
        
        protected override async Task OnDamaged(DamageRecord record)
        {
            if (isResolved) return;
            await base.OnDamaged(record);
            
            // The charge gain is awaited first, so the label appears only after the gain
            // completes.
            await FightManager.I.avatar.charge.Gain(amount);
            
            BBToolbox.I.stamps.Stamp(
                $"+{amount} Charge!",
                Color.cyan,
                transform.position,
                BBToolbox.I.visualSettings.genericStamp,
                bounds: FightManager.I.arena.bounds
            );
            
            await RegisterTrigger(record);
        }
    }
}
