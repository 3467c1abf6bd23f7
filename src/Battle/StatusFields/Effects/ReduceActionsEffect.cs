/*
 * Status-field effect that awaits the target avatar losing a fixed number of actions, one unless
 * set otherwise in the inspector.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using UnityEngine;

namespace BeastBreaker.Battle.StatusFields.Effects
{
    public class ReduceActionsEffect : StatusFieldEffect
    {
        [SerializeField] private int amount = 1;
        
        public override async Task Apply(Avatar target)
        {
            await target.actions.Lose(amount);
        }
    }
}
