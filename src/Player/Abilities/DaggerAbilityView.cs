/*
 * An ability button view that also shows a knife counter, hiding the counter's container for
 * abilities that do not use knives.
 */
using UnityEngine;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Resources;


namespace BeastBreaker.Player.Abilities
{
    public class DaggerAbilityView : PlayerAbilityView
    {
        public GameObject countContainer;

        public ResourceView countView;

        public override void SetAbility(Ability ability)
        {
            base.SetAbility(ability);

            // Runs after the base setup, which has already bound and shown the shared knife view
            // for knife-using abilities.
            if(ability.usesKnives)
            {
                countContainer.SetActive(true);
                // Binds this view's own counter as well.
                countView.SetResource(ability.knives);
            }
            else
            {
                countContainer.SetActive(false);
            }
        }
    }
}
