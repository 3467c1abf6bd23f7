/*
 * Status-field effect that adds a status effect to the target avatar. The amount is either the
 * fixed value or a stat of the current fight's beast, and is then scaled by multiplier and rounded
 * down.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Shared;
using UnityEngine;

namespace BeastBreaker.Battle.StatusFields.Effects
{
    public class ApplyStatusEffect : StatusFieldEffect
    {
        public StatusEffect statusEffectPrefab;
        
        public ValueMode valueMode;
        [ShowIfEnum("valueMode", nameof(ValueMode.Fixed))] public int value = 1;
        [ShowIfEnum("valueMode", nameof(ValueMode.BeastStat))] public BeastStat stat;
        
        public float multiplier = 1;

        public enum ValueMode
        {
            Fixed,
            BeastStat,
        }
        
        public override async Task Apply(Avatar target)
        {
            // Stays 0 if stat is not one of the three handled cases.
            int value = 0;

            switch (valueMode)
            {
                case ValueMode.Fixed:
                    value = this.value;
                    break;
                case ValueMode.BeastStat:
                    switch (stat)
                    {
                        case BeastStat.Strength:
                            // The cast drops any fractional part before the multiplier is applied.
                            value = (int)FightManager.I.beast.stats.strength;
                            break;
                        case BeastStat.Defense:
                            value = (int)FightManager.I.beast.stats.defense;
                            break;
                        case BeastStat.Aggro:
                            value = (int)FightManager.I.beast.stats.aggro;
                            break;
                    }
                    break;
            }
            
            // Example: value 7 with multiplier 1.5 gives 10.5, which is floored to 10. A negative
            // product rounds down, so -1.5 becomes -2.
            value = Mathf.FloorToInt(value * multiplier);

            target.AddStatusEffect(statusEffectPrefab, value);
        }
    }
}
