/*
 * Runs a rest stop. After the rest narrative it offers one health option: healing a third of max
 * health, or raising max health by 5 when health is already full. Two random common cards are
 * offered beside it. Any choice disables all choices and enables continue, which calls the done
 * callback from Init. View handlers are added in Enter and removed in Exit. hasChosen is reset
 * only in Init, so a state entered again keeps its choice locked.
 */
using System;
using UnityEngine;
using System.Linq;
using GridMovement2D;
using Debug = UnityEngine.Debug;
using BeastBreaker.Roguelike.Prototype.Data;
using BeastBreaker.Roguelike.Narrative;
using Data.Nettle;

namespace BeastBreaker.Roguelike.Prototype.Controllers
{

    public class RestState : MonoBehaviourFsmState<PrototypeController>
    {
        [SerializeField]
        private RestActivityView view;


        /// <summary>
        /// A third of max health, rounded up: max 40 gives CeilToInt(13.32) = 14.
        /// </summary>
        private static readonly float restoreHealthMultiplier = 0.333f;
        private static readonly int gainMaxHealthAmount = 5;

        private System.Action doneCallback;
        /// <summary>
        /// Reset only by Init, so it survives leaving and re-entering the state without a new Init.
        /// </summary>
        private bool hasChosen;
        private RunState runState => RoguelikeToolbox.I.gameState.runState;

        public void Init(Action doneCallback)
        {
            this.doneCallback = doneCallback;
            this.hasChosen = false;
        }

        private System.Collections.Generic.List<NettleCard> choices;
        public override async void Enter()
        {
            await RoguelikeToolbox.I.narrative.PlayRest(TriggerMoment.Before);
            RoguelikeToolbox.I.narrative.ClearPortraits();

            this.context.SetHudInteractable(true);
            this.view.onChooseRestoreHealth += this.OnChooseRestoreHealth;
            this.view.onChooseGainMaxHealth += this.OnChooseGainMaxHealth;
            this.view.onChooseGainCard += this.OnChooseGainCard;
            this.view.onContinue += this.OnContinue;

            // Only one health option is shown: the max raise when health is full, the heal
            // otherwise.
            if (this.runState.avatar.health.isAtMax)
            {
                this.view.ShowGainMaxHealthChoice(this.runState.avatar.health.max, this.runState.avatar.health.max + gainMaxHealthAmount, gainMaxHealthAmount);
            }
            else
            {
                // The preview is capped at max: 30 of 40 shows 30 rising to min(30 + 14, 40) = 40.
                this.view.ShowRestoreHealthChoice(this.runState.avatar.health.amount, Mathf.Min(this.runState.avatar.health.amount + Mathf.CeilToInt(this.runState.avatar.health.max * restoreHealthMultiplier), this.runState.avatar.health.max), restoreHealthMultiplier);
            }

            // The whole pool is shuffled, filtered to Common and cut to two new cards; choices[1]
            // needs at least two Common cards, and each entry draws a fresh pair.
            var choices = Galnefen.VoHelp.ShuffleList(RoguelikeToolbox.I.cardPool.allItems)
                .Where(w => w.rarity == NettleCardRarity.Common)
                .Take(2)
                .Select(x => new NettleCard(x))
                .ToList();

            this.choices = choices;

            this.view.ShowCardChoice(choices[0], choices[1]);

            // Entered again after a pushed state (the map inventory) pops: a choice already made
            // keeps the choices shut and continue open.
            if (this.hasChosen)
                this.view.SetChoicesEnabled(false);
            else
            {
                this.view.SetChoicesEnabled(true);
                view.DisableContinue();
            }

            view.OpenInstantly();
        }
        public override void Exit()
        {
            this.context.SetHudInteractable(false);
            this.view.onChooseRestoreHealth -= this.OnChooseRestoreHealth;
            this.view.onChooseGainMaxHealth -= this.OnChooseGainMaxHealth;
            this.view.onChooseGainCard -= this.OnChooseGainCard;
            this.view.onContinue -= this.OnContinue;
            this.view.CloseInstantly();
        }

        private void OnChooseRestoreHealth()
        {
            this.view.SetChoicesEnabled(false);
            view.EnableContinue();

            this.hasChosen = true;
            // The same rounded-up third that the preview computes before capping.
            this.runState.avatar.Heal(Mathf.CeilToInt(this.runState.avatar.health.max * restoreHealthMultiplier));
        }
        private void OnChooseGainMaxHealth()
        {
            this.view.SetChoicesEnabled(false);
            view.EnableContinue();

            this.hasChosen = true;
            this.runState.avatar.health.GainMax(gainMaxHealthAmount, BeastBreaker.Resources.ResourceMaxBehaviour.GainDifference);
        }

        /// <summary>
        /// The cards not taken are disposed.
        /// </summary>
        private void OnChooseGainCard(NettleCard card)
        {
            view.SetChoicesEnabled(false);
            view.EnableContinue();

            this.hasChosen = true;

            // The chosen card joins the avatar's deck; every other offered card is then disposed.
            this.runState.avatar.nettleDeck.Add(card);

            foreach (var item in choices)
                if (item != card)
                    item.Dispose();
        }

        private void OnContinue()
        {
            this.doneCallback?.Invoke();
        }
    }
}
