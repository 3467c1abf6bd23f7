/*
 * Tab button for one ability: ShowAbility stores the ability and shows it, and confirming the
 * toggle passes the stored ability to onSelect.
 */
using BeastBreaker.Roguelike.Prototype.Abilities;
using System;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.UI
{
    using WeaponSelection;

    public class InspectAbilityTabView : MonoBehaviour
    {
        public Action<Ability> onSelect;

        [Cached] public ToggleButton toggle;
        [Cached] public EquipmentAbilityView abilityView;

        private Ability ability;

        private void OnEnable()
        {
            // Subscribed only while enabled, so a disabled tab never raises onSelect; the passed
            // ability is null until ShowAbility runs.
            toggle.onConfirm += OnSelect;
        }

        private void OnDisable()
        {
            toggle.onConfirm -= OnSelect;
        }

        public void ShowAbility(Ability ability)
        {
            this.ability = ability;
            abilityView.SetAbility(ability);
        }

        private void OnSelect()
        {
            onSelect?.Invoke(ability);
        }
    }
}
