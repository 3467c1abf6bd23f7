/*
 * An ability button view with a combo counter bound to the ability's inertia, or to null when the
 * ability does not use inertia.
 */
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Resources;

namespace BeastBreaker.Player.Abilities
{
    public class HammerAbilityView : PlayerAbilityView
    {
        public ResourceView comboView;

        public override void SetAbility(Ability ability)
        {
            base.SetAbility(ability);

            comboView.SetResource(ability.usesInertia ? ability.inertia : null);
        }
    }
}
