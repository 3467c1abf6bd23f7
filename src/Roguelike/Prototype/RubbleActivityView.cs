/*
 * Dig screen that raises onDig and onContinue from its two buttons and keeps a log of pooled
 * message entries, one per AddLog call, each showing the amount passed in; ClearLog returns all of
 * them to the pool.
 */
using System;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.Roguelike.Prototype
{
    public class RubbleActivityView : OpenCloseView
    {
        #region Events

        /// <summary>
        /// Declared as events, so outside code can only subscribe and unsubscribe, while only this
        /// class raises them.
        /// </summary>
        public event Action onDig;
        public event Action onContinue;

        #endregion

        #region Serialized fields

        [Cached] [SerializeField]
        private Canvas canvas;

        [SerializeField]
        private ToggleButton digButton;
        
        [SerializeField] 
        private ToggleButton continueButton;

        [SerializeField]
        private ObjectPool logPool;

        #endregion

        #region Unity events

        protected override void OnEnable()
        {
            base.OnEnable();
            
            digButton.onConfirm += OnDigButton;
            continueButton.onConfirm += OnContinueButton;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            digButton.onConfirm -= OnDigButton;
            continueButton.onConfirm -= OnContinueButton;
        }

        #endregion

        #region Event handlers

        private void OnContinueButton()
        {
            onContinue?.Invoke();
        }

        private void OnDigButton()
        {
            onDig?.Invoke();
        }

        #endregion

        #region Public interface

        public void AddLog(int amount)
        {
            // Spawns a new entry on every call; entries pile up until ClearLog.
            logPool.Spawn<RubbleActivityLogMessageView>().SetText(amount);
        }

        public void ClearLog()
        {
            logPool.DespawnAll();
        }

        public void SetDigButtonEnabled(bool isEnabled)
        {
            // The continue button is not affected.
            digButton.interactable = isEnabled;
        }
        #endregion
    }
}
