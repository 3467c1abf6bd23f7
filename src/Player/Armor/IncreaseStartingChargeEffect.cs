/*
 * Gives the avatar a one-time gain of amount charge when started; stopping takes nothing back.
 */
using UnityEngine;

namespace BeastBreaker.Player.Armor
{
    public class IncreaseStartingChargeEffect : ArmorEffect
    {
        [SerializeField] private int amount = 5;
        
        public override async void StartListeners()
        {
            await avatar.charge.Gain(amount);
        }

        public override void StopListeners()
        {
        }
    }
}
