/*
 * Gives a sword weapon an action budget: each turn the avatar gains its maximum actions plus the
 * per-turn charge, abilities need at least one action, and any actions left are dropped when the
 * turn ends. The actions display is bound before the base equip runs.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Resources;
using Galnefen;

namespace BeastBreaker.Player.Weapons
{
    public class SwordViewController : WeaponViewController
    {
        public ResourceView actionsDisplay;

        public override async Task EquipTo(Avatar avatar)
        {
            actionsDisplay.gameObject.SetActive(true);
            actionsDisplay.SetResource(avatar.actions);

            await base.EquipTo(avatar);
        }

        public override async Task ResolveTurn()
        {
            await avatar.actions.Gain(avatar.actions.max, false);
            await avatar.charge.Gain((int)avatar.chargePerTurn, false);
            await base.ResolveTurn();
        }

        protected override bool CanAffordAbility(Ability ability)
        {
            return (int)avatar.actions > 0 && base.CanAffordAbility(ability);
        }

        protected override void PayForAbility(Ability ability)
        {
            // Consumable abilities cost no action; others lose one without waiting for it to
            // finish, so the base payment runs at once.
            if (!(ability is ConsumableAbility))
            {
                AsyncUtils.FireAndForget(() => avatar.actions.Lose(1));
            }
            base.PayForAbility(ability);
        }

        public override async Task EndTurn()
        {
            await avatar.actions.LoseAll();
            await base.EndTurn();
        }
    }
}
