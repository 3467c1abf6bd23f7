/*
 * Pairs one relic with its RelicView display and a choose button; SetRelic stores the relic and
 * shows it, and confirming the button raises onChoose with no arguments, so a listener reads the
 * relic property to learn which relic was picked.
 */
using System;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype
{
    public class ChooseRelicView : MonoBehaviour
    {
        #region Events

        /// <summary>
        /// A plain delegate field rather than an event, so owners may assign it or clear it
        /// outright.
        /// </summary>
        public Action onChoose;

        #endregion

        #region Fields
        
        public Relic relic { get; private set; }
        
        [SerializeField] 
        private RelicView relicView;
        
        [SerializeField]
        private ToggleButton chooseButton;

        #endregion

        #region Unity events

        private void OnEnable()
        {
            chooseButton.onConfirm += OnChooseButtonClicked;
        }

        private void OnDisable()
        {
            chooseButton.onConfirm -= OnChooseButtonClicked;
        }

        #endregion

        #region Public interface

        public void SetRelic(Relic relic)
        {
            this.relic = relic;
            relicView.SetRelic(relic);
        }

        #endregion

        #region Event handlers

        private void OnChooseButtonClicked()
        {
            onChoose?.Invoke();
        }

        #endregion
    }
}
