/*
 * Two-choice screen for weapon parts. ShowChoices stores both parts and fills the two views. The
 * confirm buttons report the chosen part through onChooseAbility, or ask for the inventory through
 * onViewInventory. Handlers are subscribed in OnEnable and removed in OnDisable. Each handler does
 * nothing unless the view is open, so confirms that arrive while it is closed are ignored.
 */
using BeastBreaker.Player.Abilities;
using System;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.Roguelike.Prototype
{
    public class NewAbilityActivityView : OpenCloseView
    {
        public Action<WeaponPart> onChooseAbility;
        public Action onViewInventory;

        [Cached] public Canvas canvas;

        public ToggleButton inventoryButton;
        public ToggleButton chooseButton1;
        public ToggleButton chooseButton2;
        public WeaponPartView view1;
        public WeaponPartView view2;

        private WeaponPart part1;
        private WeaponPart part2;

        protected override void OnEnable()
        {
            base.OnEnable();
            inventoryButton.onConfirm += OnInventory;
            chooseButton1.onConfirm += OnChooseOption1;
            chooseButton2.onConfirm += OnChooseOption2;

            // The canvas is pointed at the run camera again every time the view is enabled.
            canvas.worldCamera = RoguelikeToolbox.I.run.camera;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            inventoryButton.onConfirm -= OnInventory;
            chooseButton1.onConfirm -= OnChooseOption1;
            chooseButton2.onConfirm -= OnChooseOption2;
        }

        /// <summary>
        /// Call this before the player can confirm; until then the choice handlers pass null parts.
        /// </summary>
        public void ShowChoices(WeaponPart part1, WeaponPart part2)
        {
            this.part1 = part1;
            this.part2 = part2;

            view1.SetWeaponPart(part1);
            view2.SetWeaponPart(part2);
        }

        void OnChooseOption1()
        {
            if (isOpen)
                onChooseAbility?.Invoke(part1);
        }

        void OnChooseOption2()
        {
            if (isOpen)
                onChooseAbility?.Invoke(part2);
        }

        void OnInventory()
        {
            if (isOpen)
                onViewInventory?.Invoke();
        }
    }
}
