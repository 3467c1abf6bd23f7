using UnityEngine;

namespace BeastBreaker.Player.Armor
{
    /// <summary>
    /// Grants a one-time block amount on equip, and nothing is taken back on removal.
    /// </summary>
    public class IncreaseStartingBlockEffect : ArmorEffect
    {
        [SerializeField] private int amount = 5;
        
        public override async void StartListeners()
        {
            // Events are suppressed so this start bonus does not fire block-gain reactions.
            await avatar.entity.block.Gain(amount, triggerEvents: false);
        }

        public override void StopListeners()
        {
        }
    }
}
