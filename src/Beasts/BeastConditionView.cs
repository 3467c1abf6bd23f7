/*
 * Shows one beast condition type's buildup bar and a title that switches between normal, active
 * and fading strings. SetBeast binds the view to a beast by subscribing to its condition gain and
 * loss events and to the buildup amount, then starts hidden; ClearBeast undoes those subscriptions
 * for the same beast. The view is visible whenever buildup is nonzero. Gaining the matching
 * condition makes the title active and plays an alert, its duration dropping below 2 marks it
 * fading, and losing it returns the title to normal.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using UnityEngine;
using Galnefen.Localization;

namespace BeastBreaker.Beasts
{
    /// <summary>
    /// A view for the display of a status effect on a beast
    /// </summary>
    public class BeastConditionView : MonoBehaviour
    {
        public enum State {
            Normal,
            Active,
            Fading
        }

        [Header("Pointers")]
        public TextView titleField;
        public ResourceBarView barView;
        public TextAlertView alertView;

        [Header("Strings")]
        public string normalString;
        public string activeString;
        public string fadingString;

        public BeastConditionType conditionType;

        public Beast beast { get; private set; }
        public Resource conditionBuildup { get; private set; }
        public State state { get; private set; }

        public void SetBeast(Beast beast) {
            this.beast = beast;
            // The buildup resource for this view's condition type, which the bar and visibility
            // follow.
            this.conditionBuildup = beast.GetConditionBuildup(conditionType);

            beast.onGainCondition += OnBeastGainCondition;
            beast.onLoseCondition += OnBeastLoseCondition;
            conditionBuildup.onChangeAmount += OnChangeAmount;

            barView.SetResource(conditionBuildup);
            state = State.Normal;
            UpdateText();
            // Starts hidden until a buildup change leaves a nonzero amount.
            gameObject.SetActive(false);
        }

        public void ClearBeast()
        {
            beast.onGainCondition -= OnBeastGainCondition;
            beast.onLoseCondition -= OnBeastLoseCondition;
            conditionBuildup.onChangeAmount -= OnChangeAmount;

            barView.ClearResource();
            beast = null;
            conditionBuildup = null;
        }

        private void OnChangeAmount(ResourceChangeRecord record) {
            // Only an amount of exactly zero hides the view.
            if (record.resultAmount == 0) {
                gameObject.SetActive(false);
            }
            else {
                gameObject.SetActive(true);
                UpdateText();
            }
        }

        private async Task OnBeastGainCondition(BeastCondition condition) {
            // The beast raises gain and loss for every condition type, so other types are ignored.
            if (condition.conditionType != conditionType)
            {
                return;
            }

            // The duration handler is hooked per condition and removed again when that condition
            // is lost.
            condition.duration.onChangeAmount += OnDurationChange;
            state = State.Active;
            UpdateText();

            // The title is updated before the alert is awaited, so the active text shows during
            // the alert.
            await alertView.ShowAlert();
        }

        private void OnBeastLoseCondition(BeastCondition condition)
        {
            if (condition.conditionType != conditionType)
            {
                return;
            }
            condition.duration.onChangeAmount -= OnDurationChange;
            state = State.Normal;
            UpdateText();
        }

        private void OnDurationChange(ResourceChangeRecord record) {
            // Example: a duration falling from 3 to 2 stays active, and falling to 1 becomes
            // fading; only losing the condition returns the state to normal.
            if (record.resultAmount < 2) {
                state = State.Fading;
                UpdateText();
            }
        }

        private void UpdateText() {
            switch (state) {
                case State.Normal:
                    titleField.localizedString = normalString;
                    break;
                case State.Active:
                    titleField.localizedString = activeString;
                    break;
                case State.Fading:
                    titleField.localizedString = fadingString;
                    break;
            }
        }
    }
}
