using UnityEngine;

namespace BeastBreaker.Player.Armor
{
    /// <summary>
    /// Grants a one-time charge amount on equip, and nothing is taken back on removal.
    /// </summary>
    public class IncreaseStartingChargeEffect : ArmorEffect
    {
        [SerializeField] private int amount = 5;
        
        public override async void StartListeners()
        {
            // Events are suppressed so this start bonus does not fire charge-gain reactions.
            await avatar.charge.Gain(amount, triggerEvents: false);
        }

        public override void StopListeners()
        {
        }
    }
}
