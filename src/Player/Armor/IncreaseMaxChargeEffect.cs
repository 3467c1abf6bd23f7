/*
 * Raises the avatar's maximum charge by amount when started and lowers it by the same amount when
 * stopped, so the pair cancels out.
 */
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Player.Armor
{
    public class IncreaseMaxChargeEffect : ArmorEffect
    {
        [SerializeField] private int amount = 5;
        
        public override async void StartListeners()
        {
            // Example: a maximum charge of 10 with the default amount of 5 becomes 15.
            await avatar.charge.SetMax(avatar.charge.max + amount);
        }

        public override async void StopListeners()
        {
            await avatar.charge.SetMax(avatar.charge.max - amount);
        }
    }
}
