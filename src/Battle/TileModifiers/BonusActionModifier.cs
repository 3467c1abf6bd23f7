/*
 * Bonus tile that, on its first damage or death, gives the fight's avatar one extra action before
 * reporting the trigger.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    public class BonusActionModifier : BaseBonusModifier
    {
        protected override async Task OnDamaged(DamageRecord record)
        {
            if (isResolved) return;
            await base.OnDamaged(record);
            
            await FightManager.I.avatar.actions.Gain(1);
            
            await RegisterTrigger(record);
        }
    }
}
