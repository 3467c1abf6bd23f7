/*
 * Raises the avatar's maximum actions by amount when started and lowers it by the same amount when
 * stopped, so a start and stop pair leaves the maximum where it was.
 */
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Player.Armor
{
    public class IncreaseActionsEffect : ArmorEffect
    {
        [SerializeField] private int amount = 1;
        
        public override async void StartListeners()
        {
            // Example: a maximum of 3 with amount 1 becomes 4.
            await avatar.actions.SetMax(avatar.actions.max + amount);
        }

        public override async void StopListeners()
        {
            await avatar.actions.SetMax(avatar.actions.max - amount);
        }
    }
}
