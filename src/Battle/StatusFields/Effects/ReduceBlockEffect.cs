/*
 * Status-field effect that awaits the target's entity losing a fixed amount of block, one unless
 * set otherwise in the inspector.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using UnityEngine;

namespace BeastBreaker.Battle.StatusFields.Effects
{
    public class ReduceBlockEffect : StatusFieldEffect
    {
        [SerializeField] private int amount = 1;
        
        public override async Task Apply(Avatar target)
        {
            await target.entity.block.Lose(amount);
        }
    }
}
