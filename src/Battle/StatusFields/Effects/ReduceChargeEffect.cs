/*
 * Status-field effect that stamps a cyan charge-loss label at the target, kept inside the arena
 * bounds, then awaits the target losing that much charge.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using UnityEngine;

namespace BeastBreaker.Battle.StatusFields.Effects
{
    public class ReduceChargeEffect : StatusFieldEffect
    {
        [SerializeField] private int amount = 5;
        
        public override async Task Apply(Avatar target)
        {
            // The label shows the configured amount, not the charge actually removed.
            BBToolbox.I.stamps.Stamp(
                $"-{amount} Charge!",
                Color.cyan,
                target.transform.position,
                BBToolbox.I.visualSettings.genericStamp,
                bounds: FightManager.I.arena.bounds
            );
            
            await target.charge.Lose(amount);
        }
    }
}
