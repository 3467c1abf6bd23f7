/*
 * Ends a won run: after the winning narrative it shows a fixed popup whose button grants one
 * unlock point, autosaves and loads the pre-run menu.
 */
using System;
using UnityEngine;
using GridMovement2D;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Views;
using BeastBreaker.Save;

namespace BeastBreaker.Roguelike.Prototype.Controllers
{
    public class PlayerVictoryState : MonoBehaviourFsmState<PrototypeController>
    {
        public override async void Enter()
        {
            await RoguelikeToolbox.I.narrative.PlayRunWin();
            this.context.popupView.Show(new PopupView.Data("...", $"+1 Memory Fragment", "Continue", OnContinue));
        }

        private async void OnContinue()
        {
            // The point is granted before the autosave, so the save includes it.
            RoguelikeToolbox.I.metaState.unlockPoints.Gain(1, false);
            await SaveSystem.I.Autosave();
            await RoguelikeToolbox.I.narrative.HideNettle();
            BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.PreRunMenu);
        }
    }
}
