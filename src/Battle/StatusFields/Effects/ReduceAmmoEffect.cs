/*
 * Status-field effect that awaits the target avatar losing a fixed amount of ammo, one unless set
 * otherwise in the inspector.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using UnityEngine;

namespace BeastBreaker.Battle.StatusFields.Effects
{
    public class ReduceAmmoEffect : StatusFieldEffect
    {
        [SerializeField] private int amount = 1;
        
        public override async Task Apply(Avatar target)
        {
            await target.ammo.Lose(amount);
        }
    }
}
