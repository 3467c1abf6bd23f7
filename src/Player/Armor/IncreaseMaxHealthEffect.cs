/*
 * Raises the avatar's maximum health by amount when started and lowers it by the same amount when
 * stopped. The raise passes GainDifference, while the lowering call uses SetMax's default
 * behaviour.
 */
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Player.Armor
{
    public class IncreaseMaxHealthEffect : ArmorEffect
    {
        [SerializeField] private int amount = 5;
        
        public override async void StartListeners()
        {
            // Example: a maximum of 20 with the default amount of 5 becomes 25.
            await avatar.entity.health.SetMax(avatar.entity.health.max + amount, ResourceMaxBehaviour.GainDifference);
        }

        public override async void StopListeners()
        {
            await avatar.entity.health.SetMax(avatar.entity.health.max - amount);
        }
    }
}
