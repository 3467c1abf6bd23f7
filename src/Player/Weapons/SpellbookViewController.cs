using System.Threading.Tasks;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Weapons
{
    public partial class SpellbookViewController : WeaponViewController
    {
        public GameObject header;
        public LegacySpellbookComponent shuffleComponent;
        public LegacySpellbookComponent runComponent;

        /// <summary>
        /// Index of the first of the two abilities the book is open at; see IsAbilityInSpread.
        /// </summary>
        public int spread { get; private set; }

        public override async Task EquipTo(Avatar avatar)
        {
            // The header is hidden before the base equip runs.
            header.SetActive(false);
            await base.EquipTo(avatar);
            // No await, we want this off-screen while starting the turn.
            Galnefen.AsyncUtils.FireAndForget(() => ShuffleSpread(false));
        }

        public override async Task ResolveTurn()
        {
            // Charge is full before the reshuffle and the base turn logic run.
            await avatar.charge.FillToMax();

            await ShuffleSpread(false);
            await base.ResolveTurn();
        }

        /// <summary>
        /// A spread is the pair at spread and spread+1, so both indices must exist. With 4
        /// abilities, spread 2 checks indices 2 and 3, and spread 3 returns false.
        /// </summary>
        private bool IsAbilityInSpread(Ability ability, int spread)
        {
            if (spread < 0 || spread >= playerAbilities.Count || spread + 1 >= playerAbilities.Count)
                return false;
            return playerAbilities[spread] == ability || playerAbilities[spread + 1] == ability;
        }

        /// <summary>
        /// Opens the book at a new random spread. Nothing is drawn here, so animate changes nothing.
        /// </summary>
        public Task ShuffleSpread(bool animate)
        {
            spread = Random.Range(0, playerAbilities.Count - 1);
            return Task.CompletedTask;
        }

        protected override bool CanAffordAbility(Ability ability)
        {
            // At least one action must remain, on top of the base cost check.
            return (int)avatar.actions > 0 && base.CanAffordAbility(ability);
        }
    }
}
