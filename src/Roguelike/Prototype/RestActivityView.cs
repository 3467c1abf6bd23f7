/*
 * Rest-stop screen offering one health option at a time, either restoring health or raising max
 * health, plus two card choices and a continue button. The show methods only fill in text from
 * numbers the caller supplies and switch which health option is visible; each choice is forwarded
 * as an action for the caller to act on, and the caller decides when choices and continue are
 * interactable.
 */
using System;
using Data.Nettle;
using TMPro;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype
{
    public class RestActivityView : OpenCloseView
    {
        public Action onChooseRestoreHealth;
        public Action onChooseGainMaxHealth;
        public Action<NettleCard> onChooseGainCard;
        public Action onContinue;
        
        [SerializeField]
        private ToggleButton continueButton;

        [Header("Restore Health")]
        [SerializeField] 
        private Transform restoreHealthChoice;
        [SerializeField] 
        private ToggleButton restoreHealthButton;
        [SerializeField]
        private TMP_Text restoreHealthExplanationText;
        [SerializeField] 
        private TMP_Text restoreHealthEffectText;

        [Header("Gain Max Health")]
        [SerializeField]
        private Transform gainMaxHealthChoice;
        [SerializeField] 
        private ToggleButton gainMaxHealthButton;
        [SerializeField]
        private TMP_Text gainMaxHealthExplanationText;
        [SerializeField] 
        private TMP_Text gainMaxHealthEffectText;

        [Header("Gain Card")] 
        [SerializeField] 
        private NettleDeckCardView nettleCardA;
        [SerializeField] 
        private NettleDeckCardView nettleCardB;
        
        /// <summary>
        /// Built on the first SetChoicesEnabled call and kept afterwards.
        /// </summary>
        private ToggleButton[] buttons;
        
        #region Public

        protected override void OnEnable()
        {
            base.OnEnable();
            
            restoreHealthButton.onConfirm += OnChooseRestoreHealth;
            gainMaxHealthButton.onConfirm += OnChooseGainMaxHealth;
            continueButton.onConfirm += OnContinue;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            restoreHealthButton.onConfirm -= OnChooseRestoreHealth;
            gainMaxHealthButton.onConfirm -= OnChooseGainMaxHealth;
            continueButton.onConfirm -= OnContinue;
        }

        /// <summary>
        /// Shows the restore option and hides the max-health one. The 0% format multiplies by 100,
        /// so healthPercent 0.3 reads as 'Restore 30% of max health', and healthBefore 40 with
        /// healthAfter 70 gives '(40 health -&gt; 70 health)'.
        /// </summary>
        public void ShowRestoreHealthChoice(int healthBefore, int healthAfter, float healthPercent)
        {
            restoreHealthChoice.gameObject.SetActive(true);
            gainMaxHealthChoice.gameObject.SetActive(false);
            
            restoreHealthExplanationText.text = $"Restore {healthPercent:0%} of max health";
            restoreHealthEffectText.text = $"({healthBefore} health -> {healthAfter} health)";
        }
        
        /// <summary>
        /// Shows the max-health option and hides the restore one; for example 50, 55 and 5 give
        /// 'Increase max health by 5' and '(50 max health -&gt; 55 max health)'. The three numbers
        /// are not checked against each other.
        /// </summary>
        public void ShowGainMaxHealthChoice(int maxHealthBefore, int maxHealthAfter, int maxHealthGain)
        {
            restoreHealthChoice.gameObject.SetActive(false);
            gainMaxHealthChoice.gameObject.SetActive(true);
            
            gainMaxHealthExplanationText.text = $"Increase max health by {maxHealthGain}";
            gainMaxHealthEffectText.text = $"({maxHealthBefore} max health -> {maxHealthAfter} max health)";
        }

        public void ShowCardChoice(NettleCard cardA, NettleCard cardB)
        {
            // Card picks arrive through the callback handed to SetCard rather than an event
            // subscription, so OnEnable and OnDisable leave them alone.
            nettleCardA.SetCard(cardA, OnChooseGainCard);
            nettleCardB.SetCard(cardB, OnChooseGainCard);
        }

        public void SetChoicesEnabled(bool isEnabled)
        {
            if (buttons == null)
            {
                // Covers both health buttons, including the hidden one, and the two card buttons;
                // the continue button is set separately through EnableContinue and
                // DisableContinue.
                buttons = new ToggleButton[] { restoreHealthButton, gainMaxHealthButton, nettleCardA.toggleButton, nettleCardB.toggleButton };
            }
            
            foreach (var button in buttons)
            {
                button.interactable = isEnabled;
            }
        }

        public void EnableContinue()
        {
            continueButton.interactable = true;
        }
        
        public void DisableContinue()
        {
            continueButton.interactable = false;
        }

        #endregion
        
        #region Private

        private void OnChooseRestoreHealth()
        {
            onChooseRestoreHealth?.Invoke();
        }
        
        private void OnChooseGainMaxHealth()
        {
            onChooseGainMaxHealth?.Invoke();
        }
        
        private void OnChooseGainCard(NettleCard card)
        {
            onChooseGainCard?.Invoke(card);
        }
        
        private void OnContinue()
        {
            onContinue?.Invoke();
        }
        
        #endregion
    }
}
