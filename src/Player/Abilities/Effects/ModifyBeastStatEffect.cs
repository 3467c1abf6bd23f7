/*
 * Changes one of the beast's stats in the current fight, either by adding a fixed amount or by
 * scaling it by a fraction. Execute picks the stat resource from the beast's stats according to
 * the selected enum. ApplyModification then computes the new value for the chosen mode and writes
 * it with SetAmount.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Shared;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ModifyBeastStatEffect : UniversalBattleAbilityEffect
    {
        public BeastStat stat;

        public enum ModifyMode
        {
            Fixed,
            Multiplier
        }
        
        public ModifyMode mode;

        [ShowIfEnum("mode", nameof(ModifyMode.Fixed))]
        public AbilityVariableReference amount = new AbilityVariableReference(1);

        /// <summary>
        /// Shown only for Multiplier mode and limited to 0..1 in the inspector, so this mode can
        /// only keep the stat the same or lower it.
        /// </summary>
        [ShowIfEnum("mode", nameof(ModifyMode.Multiplier))]
        [Range(0f, 1f)]
        public float multiplier = 1f;
    
        protected override async Task Execute()
        {
            BeastStats stats = FightManager.I.beast.stats;
            // A stat value other than these three matches no case and leaves every stat unchanged.
            switch (stat)
            {
                case BeastStat.Strength:
                    await ApplyModification(stats.strength);
                    break;
                case BeastStat.Defense:
                    await ApplyModification(stats.defense);
                    break;
                case BeastStat.Aggro:
                    await ApplyModification(stats.aggro);
                    break;
            }
        }

        private async Task ApplyModification(Resource beastStat)
        {
            switch (mode)
            {
                case ModifyMode.Fixed:
                    // A negative amount lowers the stat. Example: strength 5 with an amount of -2
                    // becomes 3.
                    await beastStat.SetAmount(beastStat.amount + amount.currentValue);
                    break;
                case ModifyMode.Multiplier:
                    // Flooring rounds down. Example: defense 7 with multiplier 0.5 gives 3.5,
                    // which is stored as 3.
                    await beastStat.SetAmount(Mathf.FloorToInt(beastStat.amount * multiplier));
                    break;
                default:
                    // Reached only when the mode holds a value other than the two declared ones.
                    throw new System.NotImplementedException();
            }
        }
    }
}
