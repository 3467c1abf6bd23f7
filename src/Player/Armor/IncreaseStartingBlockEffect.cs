/*
 * Gives the avatar a one-time gain of amount block when started; stopping takes nothing back.
 */
using UnityEngine;

namespace BeastBreaker.Player.Armor
{
    public class IncreaseStartingBlockEffect : ArmorEffect
    {
        [SerializeField] private int amount = 5;
        
        public override async void StartListeners()
        {
            await avatar.entity.block.Gain(amount);
        }

        public override void StopListeners()
        {
        }
    }
}
