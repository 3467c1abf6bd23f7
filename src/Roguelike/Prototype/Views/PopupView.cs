using System;
using BeastBreaker.Roguelike.Narrative;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype.Views
{
    public class PopupView : BaseView<PopupView.Data>
    {
        /// <summary>
        /// Only title is required; body, button and callback default to null.
        /// </summary>
        public record Data(string title, string body = null, string button = null, Action callback = null);

        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text bodyText;
        [SerializeField] private TMP_Text buttonText;
        [SerializeField] private ToggleButton continueButton;
        
        private void OnEnable()
        {
            continueButton.onConfirm += OnContinueClicked;
        }

        private void OnDisable()
        {
            continueButton.onConfirm -= OnContinueClicked;
        }

        /// <summary>
        /// Null body or button text is assigned unchanged.
        /// </summary>
        protected override void OnDataChanged()
        {
            titleText.text = data.title;
	        bodyText.text = data.body;
	        buttonText.text = data.button;
        }

        /// <summary>
        /// Hides before invoking the callback, so the callback can show this popup again with new
        /// data. data is cleared before the callback runs, so data set by a callback that calls
        /// Show(newData) is kept.
        /// </summary>
        private void OnContinueClicked()
        {
            Hide();
            var callback = data.callback;
            data = null;
            callback?.Invoke();
        }
    }
}
