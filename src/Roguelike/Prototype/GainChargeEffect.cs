/*
 * Recurring passive effect that, when triggered, either adds a fixed amount of charge to the
 * avatar or fills its charge to the maximum, as chosen by gainType.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Battle;

namespace BeastBreaker.Roguelike.Prototype
{
    public class GainChargeEffect : RecurringPassiveEffect
    {
        public enum GainType
        {
            FixedAmount,
            Full,
        }

        [UnityEngine.SerializeField]
        GainType gainType;

        /// <summary>
        /// amount is shown in the inspector only for FixedAmount and is ignored by Full.
        /// </summary>
        [UnityEngine.SerializeField] [ShowIfEnum("gainType", nameof(GainType.FixedAmount))]
        private int amount = 5;

        public override async Task OnTrigger()
        {
            switch (gainType)
            {
                case GainType.FixedAmount:
                    await FightManager.I.avatar.charge.Gain(amount);
                    break;
                case GainType.Full:
                    await FightManager.I.avatar.charge.FillToMax();
                    break;
            }
        }
    }
}
