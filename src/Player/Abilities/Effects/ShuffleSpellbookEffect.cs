/*
 * Shuffles the target avatar's spellbook spread when the ability starts, and waits for the shuffle
 * before continuing.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ShuffleSpellbookEffect : BattleAbilityEffect, IAbilityStart
    {
        public async Task OnAbilityStart()
        {
            // The weapon is treated as a SpellbookViewController, and ShuffleSpread is called with
            // true.
            await (targetAvatar.weapon as SpellbookViewController).ShuffleSpread(true);
        }
    }
}
