/*
 * Ends a lost run. Init stores the popup's title, body and button text and must run before Enter,
 * which shows them once the losing narrative has played. The button autosaves, awaits HideNettle
 * and loads the pre-run menu.
 */
using System;
using UnityEngine;
using GridMovement2D;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Views;
using BeastBreaker.Save;

namespace BeastBreaker.Roguelike.Prototype.Controllers
{
    public class PlayerDefeatedState : MonoBehaviourFsmState<PrototypeController>
    {
        private string title;
        private string body;
        private string button;

        public void Init(string title, string body, string button)
        {
            this.title = title;
            this.body = body;
            this.button = button;
        }

        public override async void Enter()
        {
            await RoguelikeToolbox.I.narrative.PlayRunLose();
            this.context.popupView.Show(new PopupView.Data(this.title, this.body, this.button, OnContinue));
        }

        private async void OnContinue()
        {
            // Each step is awaited in turn, so the save completes before the scene changes.
            await SaveSystem.I.Autosave();
            await RoguelikeToolbox.I.narrative.HideNettle();
            BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.PreRunMenu);
        }
    }
}
