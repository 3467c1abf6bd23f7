/*
 * Two-choice screen for enhancements. ShowChoices stores both enhancements and loads the two
 * views. The confirm buttons report the chosen one through onChooseEnhancement, or ask for the
 * inventory through onViewInventory. Button handlers live only between OnEnable and OnDisable, and
 * each one acts only while the view is open.
 */
using BeastBreaker.Player.Abilities;
using System;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.Roguelike.Prototype
{
    public class NewEnhancementActivityView : OpenCloseView
    {
        public Action<Enhancement> onChooseEnhancement;
        public Action onViewInventory;

        [Cached] public Canvas canvas;

        public ToggleButton inventoryButton;
        public ToggleButton chooseButton1;
        public ToggleButton chooseButton2;
        public EnhancementView view1;
        public EnhancementView view2;

        private Enhancement enhance1;
        private Enhancement enhance2;

        protected override void OnEnable()
        {
            base.OnEnable();
            inventoryButton.onConfirm += OnInventory;
            chooseButton1.onConfirm += OnChooseOption1;
            chooseButton2.onConfirm += OnChooseOption2;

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
        /// Because this is async void, callers cannot await it. Both fields are set before the
        /// first await, so a choice made while the views are still loading already reports the new
        /// enhancements. view2 starts loading only after view1 finishes.
        /// </summary>
        public async void ShowChoices(Enhancement enhance1, Enhancement enhance2)
        {
            this.enhance1 = enhance1;
            this.enhance2 = enhance2;
            await view1.SetEnhancement(enhance1);
            await view2.SetEnhancement(enhance2);
        }

        void OnChooseOption1()
        {
            if (isOpen)
                onChooseEnhancement?.Invoke(enhance1);
        }

        void OnChooseOption2()
        {
            if (isOpen)
                onChooseEnhancement?.Invoke(enhance2);
        }

        void OnInventory()
        {
            if (isOpen)
                onViewInventory?.Invoke();
        }
    }
}
