/*
 * Weapon part views that show an extra resource only for parts whose ability uses it: the dagger
 * view toggles a knife-count container, the hammer view binds or clears an inertia display.
 */
using BeastBreaker.Battle;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Data;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Tiles;
using UnityEngine;

namespace BeastBreaker.Player.Abilities
{
    public class DaggerPartView : WeaponPartView
    {
        public GameObject countContainer;
        public Resources.ResourceView countView;

        public override void SetWeaponPart(Roguelike.Prototype.WeaponPart weaponPart)
        {
            base.SetWeaponPart(weaponPart);

            // The count container is hidden, not cleared, when the ability does not use knives.
            if (ability.usesKnives)
            {
                countContainer.SetActive(true);
                countView.SetResource(ability.knives);
            }
            else
            {
                countContainer.SetActive(false);
            }
        }
    }

    public class HammerPartView : WeaponPartView
    {
        // Visuals
        public Resources.ResourceView comboView;

        // Methods
        public override void SetWeaponPart(Roguelike.Prototype.WeaponPart weaponPart)
        {
            base.SetWeaponPart(weaponPart);
            var ability = weaponPart.ability;
            // Null is passed when the ability does not use inertia.
            comboView.SetResource(ability.usesInertia ? ability.inertia : null);
        }
    }
}
