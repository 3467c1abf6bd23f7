/*
 * Bonus tile that, once resolved, gives the fight's avatar a fixed amount of ammo, three by
 * default. It then stamps a yellow label at the tile and reports the trigger.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    public class BonusAmmoModifier : BaseBonusModifier
    {
        [SerializeField] private int amount = 3;
        
        protected override async Task OnDamaged(DamageRecord record)
        {
            if (isResolved) return;
            await base.OnDamaged(record);
            
            await FightManager.I.avatar.ammo.Gain(amount);
            
            // The stamp follows the awaited gain and is kept inside the arena bounds.
            BBToolbox.I.stamps.Stamp(
               $"+{amount} Ammo!",
               Color.yellow,
               transform.position,
               BBToolbox.I.visualSettings.genericStamp,
               bounds: FightManager.I.arena.bounds
               );
            
            await RegisterTrigger(record);
        }
    }
}
