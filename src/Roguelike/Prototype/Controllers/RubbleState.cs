/*
 * Handles a rubble cell that pays out tech over several visits. Per-cell progress lives in
 * RubbleActivityState on the cell, with RubbleActivityStateSave as its save form. Each entry digs
 * once, adding tech to the avatar's coins and the cell's total. It then pushes a sand spread that
 * pops itself after a delay, and runs the done callback. Once the total reaches maxTechThreshold,
 * the cell's activity is cleared.
 */
using System;
using UnityEngine;
using GridMovement2D;
using UnityAsync;
using Debug = UnityEngine.Debug;
using BeastBreaker.Roguelike.Prototype.Data;
using Galnefen.State;

namespace BeastBreaker.Roguelike.Prototype.Controllers
{
    [Serializable, Unity.Properties.GeneratePropertyBag]
    public class RubbleActivityStateSave : SaveData<RubbleActivityState>
    {
        public int techCollected;
    }

    [Serializable]
    public class RubbleActivityState : GameStateData<RubbleActivityStateSave>
    {
        public int techCollected;
    }

    public class RubbleState : MonoBehaviourFsmState<PrototypeController>
    {
        [SerializeField]
        private float delayAfterSandSpread = 0.5f;
        [SerializeField]
        private int initialTechAmount = 5;
        [SerializeField]
        private int maxTechThreshold = 14;
        [SerializeField]
        private RubbleActivityView view;
        [SerializeField]
        private int[] techAmountDeck;


        private RubbleActivityState state => this.runState.curCell.GetActivityState<RubbleActivityState>();
        private bool hasHitThreshold => state.techCollected >= maxTechThreshold;
        private Action doneCallback;
        private VoDeck<int> deck;
        private RunState runState => RoguelikeToolbox.I.runState;

        public void Init(Action doneCallback)
        {
            // An unset or empty array falls back to the amounts 1 to 4; the deck is rebuilt on
            // every Init.
            this.deck = new VoDeck<int>(this.techAmountDeck == null || this.techAmountDeck.Length == 0 ? new int[] { 1, 2, 3, 4 } : this.techAmountDeck, 1);
            this.doneCallback = doneCallback;
            this.view.ClearLog();

            // Progress is created on the cell only at the first visit, so later visits keep adding
            // to the same total.
            if (this.runState.curCell.activityState == null)
                this.runState.curCell.activityState = new RubbleActivityState();
        }
        public override async void Enter()
        {
            this.OnDig();
            this.OnContinue();
        }
        public override void Exit()
        {
        }

        private void GainTech(int amount)
        {
            BBToolbox.I.stamps.Stamp($"+{amount} Tech", Color.white, this.context.avatarView.transform.position, BBToolbox.I.visualSettings.damageStamp);
            this.runState.avatar.coins.Gain(amount, false);
            this.state.techCollected += amount;

            this.view.AddLog(amount);
        }

        private void OnDig()
        {
            // With the field defaults, the first dig gives 5, and later draws such as 4, 3 and 2
            // bring the total to 14, meeting maxTechThreshold.
            if (this.state.techCollected == 0)
            {
                GainTech(initialTechAmount);
            }
            else
            {
                GainTech(deck.Draw());
            }

            // The sand spread is pushed on top and pops itself after delayAfterSandSpread seconds.
            context.PushState<SpreadSandState>().Init(async () =>
            {
                await Await.Seconds(delayAfterSandSpread);
                context.PopState();
            });
        }

        private void OnContinue()
        {
            doneCallback();

            // Checked after the callback, and clears the cell once the total is at or above the
            // threshold.
            if (hasHitThreshold)
                this.context.runState.curCell.ClearActivity();
        }
    }
}
